/*
 * A Unity component whose Start and Update methods have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResizer : MonoBehaviour {

    private void Start () {
    }
    
    private void Update () {
    }
}
