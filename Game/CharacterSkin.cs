/*
 * Unity component that only exposes a public Material field, assignable in the Inspector.
 */
using UnityEngine;

public class CharacterSkin : MonoBehaviour
{
	public Material m_material;
}
