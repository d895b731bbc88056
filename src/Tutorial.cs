using UnityEngine;

public class Tutorial : MonoBehaviour {

	public GameObject[] tutorial_containers;
	[HideInInspector]
	public int curr_tut;
	private bool was_active;

	// Use this for initialization
	void Start () {
		curr_tut = Level.GetLastTutorial();
	}

	public void ShowTutorial () {
		tutorial_containers[curr_tut].SetActive(true);
	}

	public void CloseCurrent () {
		tutorial_containers[curr_tut].SetActive(false);
		
		//set the next thing
		curr_tut++;
		// After step 9 the index jumps to 100, past any container, which marks the tutorial as
		// finished.
		if (curr_tut==10) curr_tut = 100;
	}

	public void ShowNext () {
		//show the next
		if (curr_tut<tutorial_containers.Length) {
			tutorial_containers[curr_tut].SetActive(true);
		}
	}

	public void HidePause () {
		if (curr_tut<tutorial_containers.Length) {
			// This remembers whether the step was visible, so that ShowPause restores only panels
			// that were actually open.
			was_active = tutorial_containers[curr_tut].activeSelf;
			tutorial_containers[curr_tut].SetActive(false);
		}
	}

	public void ShowPause () {
		if (was_active) {
			tutorial_containers[curr_tut].SetActive(true);
			// Restored once, so a later pause after the last step has closed restores nothing.
			was_active = false;
		}
	}
}
