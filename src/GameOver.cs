/*
 * Game-over screen that listens to GameplayManager's static OnGameOver event while enabled and
 * restarts by reloading the Main scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    public Text score;
    public Text highScore;
    public bool isGameStarting;
    void Start()
    {
        
    }

    private void OnEnable()
    {
        GameplayManager.OnGameOver += onGameOver;
    }

    private void OnDisable()
    {
        // Unsubscribing stops the static event from holding this component after it is disabled or
        // destroyed.
        GameplayManager.OnGameOver -= onGameOver;
    }

    void onGameOver()
    {

    }


    public void RestartButtonClicked()
    {
        GameplayManager.Instance.isGameStarted = false;
        SceneManager.LoadScene("Main");
    }
}
