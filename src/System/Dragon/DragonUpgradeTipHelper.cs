/*
 * An empty Unity component that DragonModel.Init attaches to the manager object.
 */
using UnityEngine;

public class DragonUpgradeTipHelper : MonoBehaviour
{
}
