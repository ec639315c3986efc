/*
 * Starts a dialogue at the configured file and node, but only while the game is in an interactive
 * state.
 */
using UnityEngine;

namespace Privatro.Brivinia
{
	public class DialogueTrigger : MonoBehaviour
	{
		public string dialogueFile;
		public int node;
		public void StartDialogue()
		{
			if (!DialogueManager.isActive && !Manager.Use.pause && Fader.screenClear && Manager.Use.gameCamera.accessToInteractive && Manager.Use.currentLocation != Manager.Use.menu)
			{
				DialogueManager.StartDialogue(dialogueFile, node);
			}
		}
	}
}
