/*
 * Each press of Tecla flips the assigned GameObject between active and inactive; with nothing
 * assigned it does nothing.
 */
using UnityEngine;

public class PrenderApagarAlgo : MonoBehaviour {
    public KeyCode Tecla = KeyCode.F7;
    public GameObject quien;

    // Update is called once per frame
    void Update() {
        if (quien != null) {
            if (Input.GetKeyDown(Tecla)) {
                quien.SetActive(!quien.activeSelf);
            }
        }
    }
}
