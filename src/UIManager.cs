/*
 * Holds the scene's UI panels behind a static single instance that GameManager and DevSmash read.
 * Play hides the start panel, triggers the office animation and shows the game panel one second
 * later, which is when DevSmash starts accepting SMASH input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public GameObject startGamePanel;
    public GameObject gamePanel;
    public GameObject endGamePanel;
    public GameObject office;

    private void Awake() {
        if(instance == null) {
            instance = this;
        } else {
            Destroy(this);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void Play() {
        startGamePanel.SetActive(false);
        office.GetComponent<Animator>().SetTrigger("start");
        StartCoroutine(ActivateIndicators());
        
    }

    public void Quit() {
        Application.Quit();
    }

    IEnumerator ActivateIndicators() {
        yield return new WaitForSeconds(1f);
        gamePanel.SetActive(true);
    }
}
