/*
 * A trigger collider that shows the map's enter-scene button for its parent scene object when a
 * Player-tagged collider enters, and hides it on exit.
 */
using UnityEngine;

public class SceneTrigger : MonoBehaviour
{
    private SceneObjectBehaviour sceneObject;
    private MapSceneBehaviour mapScene;

    public SceneTrigger()
    {

    }

    protected void ShowEnterSceneButton()
    {
        mapScene.ShowEnterSceneButton(sceneObject);
    }

    protected void HideEnterSceneButton()
    {
        mapScene.HideEnterSceneButton();
    }

    void Start()
    {
        // Both references are resolved once in Start: the map by the name MapScene, and the scene
        // object from this object or its parents.
        mapScene = GameObject.Find("MapScene").GetComponent<MapSceneBehaviour>();
        sceneObject = GetComponentInParent<SceneObjectBehaviour>();
    }

    private void OnTriggerEnter(Collider other)
    {
        //      If Collider collides with  Player (via checking the tag) 
        if (other.gameObject.tag == "Player")
        {
            ShowEnterSceneButton();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        //      If Collider collides with  Player (via checking the tag) 
        if (other.gameObject.tag == "Player")
        {
            HideEnterSceneButton();
        }
    }
}
