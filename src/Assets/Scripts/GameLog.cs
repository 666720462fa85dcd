/*
 * Queues text lines and, while the log is visible, adds one per frame as the newest item at the
 * top of a vertical scroll list fetched through UIParser. Init must run before lines can appear,
 * because it fetches and configures the list; Awake only fetches the panel and creates the queue.
 * When a new item starts, LineStarted sizes it to its wrapped text and tints it with the topic
 * color, and a coroutine fades it back to white after six seconds. A tutorial sound plays when a
 * line arrives more than two seconds after the previous one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLog : MonoBehaviour
{
    UIPanel panel;
    UIScrollList myList;
    List<string> lines;
    bool visible;


    public Vector2 listSize = new Vector2(300, 150);
    public float itemSpacing = 1.5f;
    public float listItemXOffset = -80;
    float lastTutorial;

    void Awake()
    {
        panel = UIParser.instance.GetPanel("Game Log");
        lines = new List<string>();
    }

    public void Init()
    {
        // The slider is destroyed, so the list is moved only by the scroll calls below.
        myList = UIParser.instance.GetElement("Game Log.scrolllist").GetComponent<UIScrollList>();
        if (myList.slider != null)
            Destroy(myList.slider.gameObject);

        myList.orientation = UIScrollList.ORIENTATION.VERTICAL;
        myList.activateWhenAdding = true;
        myList.clipContents = true;
        myList.itemSpacing = itemSpacing;
        myList.clipWhenMoving = true;
        myList.xOffset = listItemXOffset;
    }

    public void Show()
    {
        // Showing is refused while Meta.eventRunning is set.
        if (Meta.eventRunning)
            return;

        visible = true;
        panel.gameObject.SetActiveRecursively(true);
    }

    public void Hide()
    {
        // Ignored until the list exists and has started.
        if (myList == null || !myList.m_started)
            return;

        visible = false;
        panel.gameObject.SetActiveRecursively(false);
    }


    /// <summary>
    /// Only queues the line; Update shows queued lines one per frame while the log is visible.
    /// </summary>
    public void AddLine(string line, Color color)
    {
        lines.Add(line);
    }

    /// <summary>
    /// After a six-second wait, blends toward white over about one second, since t grows by the
    /// frame time until it reaches 1.
    /// </summary>
    IEnumerator FadeTextToWhite(SpriteText text)
    {

        yield return new WaitForSeconds(6);
        Color start = text.color;
        float t = 0;
        while (t < 1)
        {
            text.SetColor(Color.Lerp(start, Color.white, t));
            yield return null;
            t += Time.deltaTime;
        }
        text.SetColor(Color.white);
    }

    /// <summary>
    /// Runs as the item's onStart callback, once its text can report a wrapped line count. The item
    /// height becomes the line count times LineSpan.
    /// </summary>
    public void LineStarted(GameObject go)
    {
        UIListItem item = go.GetComponent<UIListItem>();
        SpriteText text = item.spriteText;
        item.SetSize(item.width, text.GetDisplayLineCount() * text.LineSpan);
        text.transform.localPosition = new Vector3(0, 0, -450);

        text.SetColor(IngameUI.instance.topicColor);
        StartCoroutine(FadeTextToWhite(text));

        myList.ScrollListTo(0);
        myList.PositionItems();
        myList.RepositionItems();
    }

    void Update()
    {
        if (myList != null && visible && lines.Count > 0)
        {
            // lastTutorial is updated for every line, so a steady stream of lines plays the sound
            // only once at its start.
            if (Time.time - lastTutorial > 2)
                IngameUI.instance.PlayClip(IngameUI.instance.tutorialSound, 0.5f);

            lastTutorial = Time.time;
            panel.gameObject.SetActiveRecursively(true);
            string line = lines[0].Trim();
            lines.RemoveAt(0);

            // Removing the third item before inserting at index 0 keeps the list at three items at
            // most.
            if (myList.Count > 2)
                myList.RemoveItem(2, true);
            UIListItem newItem = (UIListItem)myList.CreateItem(GUILogic.instance.gameLogListItem, 0, line);
            newItem.onStart = new UIButton.OnStart(LineStarted);

            newItem.SetCamera(IngameUI.instance.GUICamera);
            newItem.spriteText.SetColor(Color.white);
            newItem.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            float lineSpan = newItem.spriteText.LineSpan;
            // Width is fixed at 500, and the height follows the wrapped line count.
            newItem.SetSize(500, newItem.spriteText.GetDisplayLineCount() * lineSpan);

            newItem.FindOuterEdges();
            myList.ScrollListTo(0);
            myList.PositionItems();
            myList.RepositionItems();
        }
        // Each visible frame scrolls back to the top and lays the items out again.
        if (myList != null && visible)
        {
            myList.ScrollListTo(0);
            myList.PositionItems();
            myList.RepositionItems();
        }
    }
}
