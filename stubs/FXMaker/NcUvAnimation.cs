// Stand-in for FXMaker's NcUvAnimation (a component that scrolls its material's UV frames). Nothing is drawn
// here; src/ only finds these components and turns them on and off (enabled).
using UnityEngine;

public class NcUvAnimation : MonoBehaviour
{
}
