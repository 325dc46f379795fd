/*
 * On start, logs a countdown once per second, then fills the shared quest message data from this
 * object's inspector fields and asks the message system to show the important message of that
 * type.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Dummy class to test Assembly CSharp functions
/// </summary>
public class Dummy : MonoBehaviour {
    public Sprite Icon;
    public string Text;
    public string Heading;
    // Use this for initialization
    void Start () {
        StartCoroutine(Shower(3));
    }
	
	// Update is called once per frame
	void Update () {
	}

    IEnumerator Shower(int seconds)
    {
        for (int i = 0; i < seconds; i++)
        {
            // With seconds = 3 the log reads 3, 2, 1, and each line is followed by a one-second
            // wait.
            Debug.Log("Important message in: " + (seconds - i));
            yield return new WaitForSeconds(1f);
        }

        NewQuestImportantMessage.QuestData = new NewQuestImportantMessage.MessageData
        {
            Icon = this.Icon,
            Text = this.Text,
            Heading = this.Heading
        };
        
       

        MessageSystem.ShowImportantMessage<NewQuestImportantMessage>();
    }
}
