using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGame : MonoBehaviour {

    // Update is called once per frame
    void Update () {
        
    }

    public void LaunchGame(){
      // Ignored until GameManager has activated Play Games.
      if(!GameManager.isReady) return;
      SceneManager.LoadScene(1, LoadSceneMode.Single);
    }
}
