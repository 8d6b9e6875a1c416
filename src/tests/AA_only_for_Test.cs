/*
 * A MonoBehaviour with empty Start and Update bodies, so it adds no behavior.
 */
using UnityEngine;

public class AAOnlyForTest : MonoBehaviour
{

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
