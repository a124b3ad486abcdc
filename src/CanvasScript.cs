using UnityEngine;

/// <summary>
/// Canvas of the game scene: sounds, pause and the level-complete panel
/// </summary>
public class CanvasScript : MonoBehaviour {

	public static CanvasScript instance;

	public AudioSource audioSource;
	public AudioClip swing;
	public AudioClip fail;
	public GameObject levelCompleteGO; // hidden until the level is finished

	private void Awake() {
		instance = this;
	}

	/// <summary>
	/// Shows the level-complete panel
	/// </summary>
	void LevelCompletePanel() {
		levelCompleteGO.SetActive(true);
	}

	/// <summary>
	/// StopButton: pauses the game
	/// </summary>
	public void stopGame() {
		Time.timeScale = 0;
	}

	/// <summary>
	/// Resumes the game
	/// </summary>
	public void continueGame() {
		Time.timeScale = 1;
	}
}
