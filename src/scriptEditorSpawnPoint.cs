/*
 * Marks a spawn point in the editor; the component holds no state and its Start and Update do
 * nothing.
 */
using UnityEngine;

public class scriptEditorSpawnPoint : MonoBehaviour {
	
	// ----------------------------------------------------------------
	void Start () {
	
	} // Start()
	
	// ----------------------------------------------------------------
	void Update () {
	
	} // Update()
	
	
	
} // scriptEditorSpawnPoint
