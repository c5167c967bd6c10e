/*
 * Gives UI events a component method that quits the running application.
 */
using UnityEngine;
using  UnityEngine.UI;

public class Utilities : MonoBehaviour
{
    public void ApplicationQuit()
    {
        Application.Quit();
    }
}
