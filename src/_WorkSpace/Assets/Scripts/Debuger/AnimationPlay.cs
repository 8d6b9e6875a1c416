/*
 * Debug GUI with two buttons for the clip named m_ani: one plays it at normal speed, the other
 * jumps to its start on layer 0 and freezes it by setting speed to 0.
 */
using UnityEngine;

public class AnimationPlay : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // The Animator must be on this same GameObject, or the buttons will fail.
        animator = GetComponent<Animator>();
	}

    public string m_ani;

    Animator animator;
	void OnGUI() {
        if( GUILayout.Button( m_ani ) )
        {
            animator.Play(m_ani);
            animator.speed = 1f;
        }
        if (GUILayout.Button("stop " + m_ani))
        {
            animator.Play( m_ani , 0, 0);
            animator.speed = 0;
        }
	}
	
}
