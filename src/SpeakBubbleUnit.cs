using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble, or a chapter card (sentence type 5). COPanelList reveals a bubble's text and
/// moves and scales it in the bubble stack. A chapter card shows its whole text, slides in from
/// the left, stays for as long as its sentence does and slides out, then destroys itself.
/// </summary>
public class SpeakBubbleUnit : MonoBehaviour
{
    public Text sentenceText;
    public Text speakerText;
    public string fullStr;
    public float speed;
    public Vector3 startPosition;
    public int displaySide;

    const float slideTime = 0.5f;

    public void StartAnimation(MapStorySentence mss)
    {
        fullStr = mss.sentence;
        speed = mss.msPerWord;
        displaySide = mss.side < 0 ? -1 : 1;
        startPosition = transform.localPosition;
        speakerText.text = mss.speaker;
        speakerText.color = mss.speakerFontColor;
        sentenceText.color = mss.sentenceFontColor;
        sentenceText.text = "";
        if (mss.sentenceType == (int)SentenceType.confirmToStart)
        {
            sentenceText.text = fullStr;
            // The card's sentence runs the bubble shift, its reading time plus 2 s, and its wait.
            StartCoroutine(ChapterCardCR(GameSlot.bubbleShiftInTime + GameSlot.textFlowTime + 2f + mss.msAfterSentence * 0.001f));
        }
    }

    IEnumerator ChapterCardCR(float showTime)
    {
        for (float t = 0; t < showTime; t += Time.deltaTime)
        {
            // In from where it was placed, left of the screen, then out to the same distance right.
            float x = 0;
            if (t < slideTime)
            {
                x = startPosition.x * (1 - t / slideTime);
            }
            else if (t > showTime - slideTime)
            {
                x = -startPosition.x * (t - showTime + slideTime) / slideTime;
            }
            transform.localPosition = new Vector3(x, startPosition.y, startPosition.z);
            yield return 0;
        }
        Destroy(gameObject);
    }
}
