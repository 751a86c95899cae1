/*
 * Draws two info labels and a button that opens a web page, rebuilt through Unity's immediate-mode
 * GUI on each OnGUI call.
 */
using UnityEngine;

public class SampleInfo : MonoBehaviour
{
  void OnGUI() 
  {
  	GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
  	GUILayout.BeginHorizontal();
  	GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
  	// GUILayout.Button returns true only on the GUI pass that handles the click.
  	if(GUILayout.Button("http://itween.pixelplacement.com")){
  		Application.OpenURL("http://itween.pixelplacement.com");
  	}
  	GUILayout.EndHorizontal();
  }
}
