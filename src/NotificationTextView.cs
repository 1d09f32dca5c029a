using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts lifeTime down, fades the text over the last 20%, then asks for its own removal.
/// </summary>
public class NotificationTextView : MonoBehaviour
{
     public float lifeTime;
     private Text text;
     private float twentyPercentMark;

     void Start()
     {
          this.text = GetComponent<Text>();
          this.twentyPercentMark = this.lifeTime * 0.2f;
     }

     void Update()
     {
          // Returning once expired means REMOVE_TEXT is raised only once. A lifeTime of zero or
          // less never removes itself.
          if (lifeTime <= 0)
          {
               return;
          }
          lifeTime -= Time.deltaTime;

          if (lifeTime < twentyPercentMark)
          {
               // Alpha drops 0.8 per second. With lifeTime 5, fading starts at 1 s left and ends
               // near alpha 0.2.
               text.color = new Color(text.color.r, text.color.g, text.color.b, text.color.a - (Time.deltaTime * 0.8f));
          }

          if (lifeTime <= 0)
          {
               EventManager.TriggerEvent(NotificationEventTypes.REMOVE_TEXT, this);
          }
     }
}
