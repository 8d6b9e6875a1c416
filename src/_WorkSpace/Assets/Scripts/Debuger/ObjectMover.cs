/*
 * Casts a ray from this camera through the mouse against the mask layers and moves target to the
 * hit point, with z flattened to 0. onlyOnDoubleClick chooses the mode: Update follows the mouse
 * every frame, while OnGUI reacts only to a double-click MouseDown. In double-click mode, every
 * PeoplePathBase found at Start is also told to MoveTo the new target. Start also sets up
 * FreeMapCamera with the two scene objects it finds by name.
 */
using UnityEngine;

public class ObjectMover : MonoBehaviour
{
    // The layers to cast rays against
    public LayerMask mask;

    // Where to move the object to
    public Transform target;

    private PeoplePathBase[] ais2;

    public bool onlyOnDoubleClick = false;

    // Camera we are using
    private Camera cam;
    // Cache camera component
    public void Start()
    {
        cam = GetComponent<Camera>();
        // A snapshot taken once, so objects spawned later are not included; destroyed ones compare
        // equal to null, which is why the loop below checks each entry.
        ais2 = GameObject.FindObjectsOfType(typeof(PeoplePathBase)) as PeoplePathBase[];
        for (int i = 0; i < ais2.Length; i++ )
        {
        }

        // FreeMapCamera must be on this GameObject, and both named roots must exist in the scene.
        FreeMapCamera freeMapCamera = GetComponent<FreeMapCamera>();
        GameObject iconRoot = GameObject.Find( "map_icon_root" );
        GameObject mapRoot = GameObject.Find( "free_map_root" );
        freeMapCamera.InitSceneCamera( iconRoot , mapRoot );
    }

    public void OnGUI()
    {
        if( onlyOnDoubleClick && cam != null )
        {
            if( Event.current.type == EventType.MouseDown )
            {
                if( Event.current.clickCount == 2 )
                {
                    UpdateTargetPosition();
                }
            }
        }
    }

    private void Update()
    {
        if( !onlyOnDoubleClick && cam != null )
        {
            UpdateTargetPosition();
        }
    }

    public void UpdateTargetPosition()
    {
        RaycastHit hitInfo;
        if( Physics.Raycast( cam.ScreenPointToRay( Input.mousePosition ) , out hitInfo , float.PositiveInfinity , mask.value ) )
        {
            if( hitInfo.point != target.position )
            {
                target.position = new Vector3( hitInfo.point.x , hitInfo.point.y , 0 );
                if( ais2 != null && onlyOnDoubleClick )
                {
                    for( int i = 0; i < ais2.Length; i++ )
                    {
                        if( ais2[i] != null )
                        {
                            ais2[i].MoveTo( target.position , 1 );
                        }
                    }
                }
            }
        }
    }
}
