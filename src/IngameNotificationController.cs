 using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows at most five notices stacked downward in textPanel, 30 units apart, and resizes the panel
/// to fit them.
/// </summary>
public class IngameNotificationController : MonoBehaviour
{
     private List<GameObject> textItems = new List<GameObject>();
     public GameObject textPanel;
     public GameObject textItemPrefab;

     void Start()
     {
          EventManager.StartListening(NotificationEventTypes.DISPLAY_TEXT, OnDisplayText);
          EventManager.StartListening(NotificationEventTypes.REMOVE_TEXT, OnRemoveText);
          BuildNotificationPanel();
     }

     void OnDestroy()
     {
          EventManager.StopListening(NotificationEventTypes.DISPLAY_TEXT, OnDisplayText);
          EventManager.StopListening(NotificationEventTypes.REMOVE_TEXT, OnRemoveText);
     }

     void OnRemoveText(object[] arg0)
     {
          // The notice raising REMOVE_TEXT passes itself as the first argument.
          NotificationTextView notification = (NotificationTextView) arg0[0];
          this.textItems.Remove(notification.gameObject);
          Destroy(notification.gameObject);
          BuildNotificationPanel();
     }

     void BuildNotificationPanel()
     {
          // This runs after every single add, so dropping only the oldest item keeps the count at
          // five.
          if (textItems.Count > 5)
          {
               Destroy(textItems[0]);
               textItems.RemoveAt(0);
          }

          for (int i = 0; i < textItems.Count; i++)
          {
               // Example: the third notice (i = 2) sits at y = -60.
               textItems[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0 - (30 * i), 0f);
          }
          if (textItems.Count == 0)
          {
               textPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
          }
          else
          {
               // The panel takes the prefab's width and 30 units of height per notice, e.g. 90 for
               // three.
               textPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(textItemPrefab.GetComponent<RectTransform>().sizeDelta.x, 30 * textItems.Count);
          }
     }

     void OnDisplayText(object[] text)
     {
          GameObject newText = Instantiate(textItemPrefab);
          newText.transform.SetParent(textPanel.transform, false);
          newText.GetComponent<Text>().text = (string)text[0];
          this.textItems.Add(newText);
          BuildNotificationPanel();
     }
}
