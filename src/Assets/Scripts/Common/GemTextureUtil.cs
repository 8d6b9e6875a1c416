/*
 * Unity component holding a single public gem count.
 */
using UnityEngine;

public class GemTextureUtil : MonoBehaviour
{

	public int m_gem_num;
}
