/*
 * Exposes one static method, RefectionTestFunc, whose call has no effect.
 */
using UnityEngine;

public class ReflectionTest {
    public static void RefectionTestFunc() {

    }
}
