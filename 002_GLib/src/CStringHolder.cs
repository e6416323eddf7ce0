/*
 * ScriptableObject asset that holds an array of strings.
 */
using UnityEngine;

public class CStringHolder : ScriptableObject {
	
	public string[] m_Content;
}
