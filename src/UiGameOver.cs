/*
 * Shows the game-over panel with its text when the "ui_game_over" message arrives, and loads
 * scenes for the menu and replay buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using zaldelin.evdaza.www;

public class UiGameOver : MonoBehaviour {
	public Text mContent;

	private void OnEnable() {
		// Hides the panel by moving it far off screen instead of deactivating it, because
		// deactivation would run OnDisable and remove the listener that shows it.
		transform.position = new Vector3 (9999f, 9999f, 0f);
		ServiceMessage.GetInstance().AddListener<bool, string>("ui_game_over", OnGameOver);
	}
	private void OnDisable() {
		ServiceMessage.GetInstance().RemoveListener<bool, string>("ui_game_over", OnGameOver);
	}

	private void OnGameOver(bool bWin, string content){
		mContent.text = content;
		transform.position = Vector3.zero;
	}
	public void OnMenu(string sceneName){
		SceneManager.LoadScene (sceneName);
	}
	public void OnReplay(){
		string scene = SceneManager.GetActiveScene().name;
		// Reloading the active scene by name restarts the level from its initial state.
		SceneManager.LoadScene (scene);
	}
}
