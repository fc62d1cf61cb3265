/*
 * Shows queued message boxes one at a time as animated pop-ups and turns the player's answers into
 * queued system functions. Each frame, Update checks the head of GameSlot.newMsgBoxList. When
 * nothing is showing, no box is open and no system function is flagged as on, it fills either the
 * two-panel dialog or the choose list of up to three items, then starts the matching in coroutine.
 * GameSlot.isMsgBoxShowing is raised when a box is picked up, but isMsgBoxOn is raised only when
 * the in animation ends, so the close and confirm handlers ignore clicks until then. The out
 * coroutines clear isMsgBoxShowing and drop the head entry, which lets the next queued box appear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COMsgbox : MonoBehaviour
{
	//2열짜리
	[SerializeField] private GameObject[] msgBoxBack = new GameObject[2];
	/// <summary>
	/// Off-screen resting place of each panel half, set in Start to the placed position shifted 600
	/// units outward: left for index 0, right for index 1.
	/// </summary>
	private Vector3[] msgBoxBackStartPosition = new Vector3[2];
	/// <summary>
	/// Positions the panel halves have in the scene when Start runs; the in animation eases toward
	/// these and ends snapped onto them.
	/// </summary>
	private Vector3[] msgBoxBackTargetPosition = new Vector3[2];
	[SerializeField] private GameObject msgBoxIcon;
	[SerializeField] private GameObject msgBoxTitle;
	private Text msgBoxTitleText;
	[SerializeField] private GameObject msgBoxSentence;
	private Text msgBoxSentenceText;
	[SerializeField] private GameObject btnOK;
	[SerializeField] private GameObject btnCancel;
	/// <summary>
	/// Two choice buttons shown instead of OK and Cancel when a boolean box carries two or more
	/// sentences; strChoice holds their labels.
	/// </summary>
	[SerializeField] private GameObject[] btnChoice = new GameObject[2];
	[SerializeField] private GameObject[] strChoice = new GameObject[2];
	private Text[] strChoiceText = new Text[2];
	[SerializeField] private GameObject[] msgBoxFront = new GameObject[2];
	private Vector3[] msgBoxFrontStartPosition = new Vector3[2];
	private Vector3[] msgBoxFrontTargetPosition = new Vector3[2];
	/// <summary>
	/// Placed positions of OK and Cancel, saved so the two-button layout can put OK back after the
	/// one-button layout moved it to x = 0.
	/// </summary>
	private Vector3 btnOKPosition;
	private Vector3 btnCancelPosition;

	//리스트박스
	[SerializeField] private GameObject[] chooseListBtn = new GameObject[3];
	[SerializeField] private GameObject[] chooseListStr = new GameObject[3];
	private Text[] chooseListStrText = new Text[3];
    [SerializeField] private GameObject chooseListTitleBack;
    [SerializeField] private GameObject chooseListTitle;
    private Text chooseListTitleText;
	/// <summary>
	/// Number of list buttons the current choose list uses, at most 3; the list in and out
	/// coroutines both read it, so they place, grow and shrink the same buttons.
	/// </summary>
	private int listCount;




	// Use this for initialization
	void Start ()
	{
		msgBoxTitleText = msgBoxTitle.GetComponent<Text> ();
		msgBoxSentenceText = msgBoxSentence.GetComponent<Text> ();

		// Targets are captured from the editor-placed positions before anything is moved.
		for (int i = 1; i <= 2; i++) {
			strChoiceText[i - 1] = strChoice[i - 1].GetComponent<Text> ();

			msgBoxBackTargetPosition [i - 1] = msgBoxBack [i - 1].transform.localPosition;
			msgBoxFrontTargetPosition [i - 1] = msgBoxFront [i - 1].transform.localPosition;
		}
		msgBoxBackStartPosition [0] = msgBoxBackTargetPosition [0] + new Vector3 (-600f, 0f, 0f);
		msgBoxBackStartPosition [1] = msgBoxBackTargetPosition [1] + new Vector3 (600f, 0f, 0f);
		msgBoxFrontStartPosition [0] = msgBoxFrontTargetPosition [0] + new Vector3 (-600f, 0f, 0f);
		msgBoxFrontStartPosition [1] = msgBoxFrontTargetPosition [1] + new Vector3 (600f, 0f, 0f);

		// Both halves are parked off screen, so nothing is visible until the first box arrives.
		for (int i = 1; i <= 2; i++) {
			msgBoxBack [i - 1].transform.localPosition = msgBoxBackStartPosition [i - 1];
			msgBoxFront [i - 1].transform.localPosition = msgBoxFrontStartPosition [i - 1];
		}
		// Zero scale hides the icon, the list title backing and the list buttons until their in
		// animations grow them.
		msgBoxIcon.transform.localScale = Vector3.zero;
		btnOKPosition = btnOK.transform.localPosition;
		btnCancelPosition = btnCancel.transform.localPosition;

		chooseListTitleText = chooseListTitle.GetComponent<Text>();
		chooseListTitleBack.transform.localScale = Vector3.zero;

		for (int i = 1; i <= 3; i++) {
			chooseListStrText[i - 1] = chooseListStr [i - 1].GetComponent<Text> ();

			chooseListBtn [i - 1].transform.localScale = Vector3.zero;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		CheckNewMsgBox ();
	}

	private void CheckNewMsgBox ()
	{
		// Every condition must hold: a box is queued, none is mid-animation or open, and no system
		// order function is flagged as on, so this component shows one box at a time.
		if (GameSlot.newMsgBoxList.Count > 0 && !GameSlot.isMsgBoxShowing && !GameSlot.isMsgBoxOn && !GameSlot.isSystemOrderFunctionOn) {
			// Any type other than boolean takes the choose list branch.
			if (GameSlot.newMsgBoxList [0].type == MsgBoxType.boolean)
            {
                // When the first answer has no function, or the box is forced, a single OK button
                // is moved to the horizontal centre. Cancel and both choice buttons are hidden by
                // zero x scale.
                if (GameSlot.newMsgBoxList[0].functionId[0] == 0 || GameSlot.newMsgBoxList[0].isForcedFunction)
                {
                    msgBoxTitleText.text = GameSlot.newMsgBoxList[0].title;
                    msgBoxSentenceText.text = GameSlot.newMsgBoxList[0].sentence[0];
                    btnOK.transform.localPosition = new Vector3(0f, btnOKPosition.y, 0f);

                    btnOK.transform.localScale = new Vector3(1f, 1f, 1f);
                    btnCancel.transform.localScale = new Vector3(0f, 1f, 1f);
                    btnChoice[0].transform.localScale = new Vector3(0f, 1f, 1f);
                    btnChoice[1].transform.localScale = new Vector3(0f, 1f, 1f);

                    GameSlot.isMsgBoxShowing = true;
                    StartCoroutine(MsgBoxIn());
                }
                else
                {
                    // One sentence with a function: OK and Cancel are shown at their saved
                    // positions.
                    if (GameSlot.newMsgBoxList[0].sentence.Count == 1)
                    {
                        msgBoxTitleText.text = GameSlot.newMsgBoxList[0].title;
                        msgBoxSentenceText.text = GameSlot.newMsgBoxList[0].sentence[0];
                        btnOK.transform.localPosition = btnOKPosition;
                        btnCancel.transform.localPosition = btnCancelPosition;

                        btnOK.transform.localScale = new Vector3(1f, 1f, 1f);
                        btnCancel.transform.localScale = new Vector3(1f, 1f, 1f);
                        btnChoice[0].transform.localScale = new Vector3(0f, 1f, 1f);
                        btnChoice[1].transform.localScale = new Vector3(0f, 1f, 1f);

                        GameSlot.isMsgBoxShowing = true;
                        StartCoroutine(MsgBoxIn());
                    }
                    else
                    {
                        // Two or more sentences: the body text is blanked and the first two
                        // sentences become the choice button labels; any further sentences are not
                        // shown.
                        msgBoxTitleText.text = GameSlot.newMsgBoxList[0].title;
                        msgBoxSentenceText.text = "";
                        strChoiceText[0].text = GameSlot.newMsgBoxList[0].sentence[0];
                        strChoiceText[1].text = GameSlot.newMsgBoxList[0].sentence[1];

                        btnOK.transform.localScale = new Vector3(0f, 1f, 1f);
                        btnCancel.transform.localScale = new Vector3(0f, 1f, 1f);
                        btnChoice[0].transform.localScale = new Vector3(1f, 1f, 1f);
                        btnChoice[1].transform.localScale = new Vector3(1f, 1f, 1f);

                        GameSlot.isMsgBoxShowing = true;
                        StartCoroutine(MsgBoxIn());
                    }
                }
			} else{
				chooseListTitleText.text = GameSlot.newMsgBoxList [0].title;
				// Only the first three sentences fit the three list buttons; for example, five
				// sentences give listCount 3 and the last two are dropped.
				listCount = Mathf.Min (3,GameSlot.newMsgBoxList [0].sentence.Count);
				for (int i = 1; i <= listCount; i++) {
					chooseListStrText [i - 1].text = GameSlot.newMsgBoxList [0].sentence [i-1];
				}
				GameSlot.isMsgBoxShowing = true;
				StartCoroutine (MsgBoxIn2 ());
			}
		}
	}

	/// <summary>
	/// Clears GameSlot.lastProtectDissolveWarned whenever a box is dismissed by cancel; the confirm
	/// paths leave it unchanged.
	/// </summary>
	private void CloseMsgBoxResetSet()
    {
        GameSlot.lastProtectDissolveWarned = false;
    }


    public void CloseMsgBox ()
	{
		// Forced boxes can't be cancelled, only confirmed. Clearing isMsgBoxOn first makes a
		// second click during the out animation do nothing.
		if (GameSlot.isMsgBoxOn && !GameSlot.newMsgBoxList[0].isForcedFunction) {
			GameSlot.isMsgBoxOn = false;
            CloseMsgBoxResetSet();

			StartCoroutine (MsgBoxOut ());
		}
	}



    /// <summary>
    /// id is 1-based: 1 picks functionId[0] and 2 picks functionId[1], so id must not exceed the
    /// box's functionId count. A value of 0 or below only closes the box. The function is queued
    /// before the out animation, and CheckNewMsgBox holds the next box while a system function is
    /// flagged as on.
    /// </summary>
    public void ConfirmMsgBox (int id = 1)
	{
		if (GameSlot.isMsgBoxOn) {
			GameSlot.isMsgBoxOn = false;

			if (GameSlot.newMsgBoxList [0].functionId [id - 1] > 0) {
				GameSlot.AddSystemOrderFunction (GameSlot.newMsgBoxList [0].functionId [id - 1]);
			}
			StartCoroutine (MsgBoxOut ());
		}
	}



	/// <summary>
	/// List form of CloseMsgBox with the same forced-box rule; it shrinks the list buttons instead
	/// of sliding the panels.
	/// </summary>
	public void CloseMsgBox2 ()
	{
		if (GameSlot.isMsgBoxOn && !GameSlot.newMsgBoxList[0].isForcedFunction) {
			GameSlot.isMsgBoxOn = false;
            CloseMsgBoxResetSet();
			StartCoroutine (MsgBoxOut2 ());
		}
	}



    /// <summary>
    /// List form of ConfirmMsgBox, where id is the 1-based list button; for example, the third
    /// button passes 3 and queues functionId[2] if it is positive.
    /// </summary>
    public void ConfirmMsgBox2 (int id = 1)
	{
		if (GameSlot.isMsgBoxOn) {
			GameSlot.isMsgBoxOn = false;


			if (GameSlot.newMsgBoxList [0].functionId [id - 1] > 0) {
				Debug.Log("function id = " + GameSlot.newMsgBoxList [0].functionId [id - 1]);
				GameSlot.AddSystemOrderFunction (GameSlot.newMsgBoxList [0].functionId [id - 1]);
			}
			StartCoroutine (MsgBoxOut2 ());
		}
	}





	/// <summary>
	/// The halves are reset to their off-screen start and the icon to a half turn at zero scale, so
	/// the animation looks the same wherever a previous run left them.
	/// </summary>
	IEnumerator MsgBoxIn ()
	{
		for (int i = 1; i <= 2; i++) {
			msgBoxBack [i - 1].transform.localPosition = msgBoxBackStartPosition [i - 1];
			msgBoxFront [i - 1].transform.localPosition = msgBoxFrontStartPosition [i - 1];
		}
		msgBoxIcon.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 180f));
		msgBoxIcon.transform.localScale = Vector3.zero;

		float elapsedTime = 0f;
		// Each frame covers a fixed share of the remaining distance. At 60 fps that share is 15 ×
		// 1/60 = 0.25, so after the roughly 30 frames of half a second about 0.75^30, under 0.1%,
		// remains and the snap that follows can't be seen. The Min keeps a long frame from
		// overshooting.
		while (elapsedTime <= 0.5f) {
			for (int i = 1; i <= 2; i++) {
				msgBoxBack [i - 1].transform.localPosition = Vector3.Lerp (msgBoxBack [i - 1].transform.localPosition, msgBoxBackTargetPosition [i - 1], Mathf.Min (1f, 15f * Time.deltaTime));
				msgBoxFront [i - 1].transform.localPosition = Vector3.Lerp (msgBoxFront [i - 1].transform.localPosition, msgBoxFrontTargetPosition [i - 1], Mathf.Min (1f, 15f * Time.deltaTime));

			}
			msgBoxIcon.transform.localRotation = Quaternion.Lerp (msgBoxIcon.transform.localRotation, Quaternion.Euler (new Vector3 (0f, 0f, 0f)), Mathf.Min (1f, 15f * Time.deltaTime));
			msgBoxIcon.transform.localScale = Vector3.Lerp (msgBoxIcon.transform.localScale, new Vector3 (1f, 1f, 1f), Mathf.Min (1f, 15f * Time.deltaTime));

			yield return 0;
			elapsedTime += Time.deltaTime;
		}
		for (int i = 1; i <= 2; i++) {
			msgBoxBack [i - 1].transform.localPosition = msgBoxBackTargetPosition [i - 1];
			msgBoxFront [i - 1].transform.localPosition = msgBoxFrontTargetPosition [i - 1];
		}
		msgBoxIcon.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 0f));
		msgBoxIcon.transform.localScale = new Vector3 (1f, 1f, 1f);

		// Only from here can the close and confirm handlers act.
		GameSlot.isMsgBoxOn = true;
	}


	/// <summary>
	/// Mirror of MsgBoxIn: snaps to the shown state, then eases the halves back out and turns the
	/// icon to a half turn at zero scale.
	/// </summary>
	IEnumerator MsgBoxOut ()
	{
		for (int i = 1; i <= 2; i++) {
			msgBoxBack [i - 1].transform.localPosition = msgBoxBackTargetPosition [i - 1];
			msgBoxFront [i - 1].transform.localPosition = msgBoxFrontTargetPosition [i - 1];
		}
		msgBoxIcon.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 0f));
		msgBoxIcon.transform.localScale = new Vector3 (1f, 1f, 1f);

		float elapsedTime = 0f;
		while (elapsedTime <= 0.5f) {
			for (int i = 1; i <= 2; i++) {
				msgBoxBack [i - 1].transform.localPosition = Vector3.Lerp (msgBoxBack [i - 1].transform.localPosition, msgBoxBackStartPosition [i - 1], Mathf.Min (1f, 15f * Time.deltaTime));
				msgBoxFront [i - 1].transform.localPosition = Vector3.Lerp (msgBoxFront [i - 1].transform.localPosition, msgBoxFrontStartPosition [i - 1], Mathf.Min (1f, 15f * Time.deltaTime));
			}
			msgBoxIcon.transform.localRotation = Quaternion.Lerp (msgBoxIcon.transform.localRotation, Quaternion.Euler (new Vector3 (0f, 0f, 180f)), Mathf.Min (1f, 15f * Time.deltaTime));
			msgBoxIcon.transform.localScale = Vector3.Lerp (msgBoxIcon.transform.localScale, Vector3.zero, Mathf.Min (1f, 15f * Time.deltaTime));

			yield return 0;
			elapsedTime += Time.deltaTime;
		}
		for (int i = 1; i <= 2; i++) {
			msgBoxBack [i - 1].transform.localPosition = msgBoxBackStartPosition [i - 1];
			msgBoxFront [i - 1].transform.localPosition = msgBoxFrontStartPosition [i - 1];
		}
		msgBoxIcon.transform.localRotation = Quaternion.Euler (new Vector3 (0f, 0f, 180f));
		msgBoxIcon.transform.localScale = Vector3.zero;

		// The head is removed only after the animation, so newMsgBoxList[0] stays the closing box
		// for the whole run. Clearing isMsgBoxShowing lets CheckNewMsgBox pick up the next box on
		// a later frame.
		GameSlot.isMsgBoxShowing = false;
		GameSlot.newMsgBoxList.RemoveAt (0);
	}


	IEnumerator MsgBoxIn2 ()
	{
		// Buttons are stacked 160 units apart, centred on y = 0, with the title 160 above the top
		// one. For listCount 3 the buttons sit at y = 160, 0 and −160 and the title at 320; for
		// listCount 1 the button sits at 0 and the title at 160.
		chooseListTitleBack.transform.localPosition = new Vector3(0f, 160 + (listCount - 1) * 80, 0f);
		chooseListTitleBack.transform.localScale = Vector3.zero;

		for (int i = 1; i <= listCount; i++) {
			chooseListBtn[i-1].transform.localScale = Vector3.zero;
			chooseListBtn [i - 1].transform.localPosition = new Vector3(0f, (listCount - 1) * 80 - (i - 1) * 160, 0f);
		}

		float elapsedTime = 0f;
		while (elapsedTime <= 0.5f) {
			for (int i = 1; i <= listCount; i++) {
				chooseListBtn[i-1].transform.localScale = Vector3.Lerp(chooseListBtn[i - 1].transform.localScale , Vector3.one, Mathf.Min(1f, 15f * Time.deltaTime));
			}
            // An empty title keeps its backing at zero scale, so no blank header appears.
            if (chooseListTitleText.text != "")
            {
                chooseListTitleBack.transform.localScale = Vector3.Lerp(chooseListTitleBack.transform.localScale, Vector3.one, Mathf.Min(1f, 15f * Time.deltaTime));
            }

			yield return 0;
			elapsedTime += Time.deltaTime;
		}
		for (int i = 1; i <= listCount; i++) {
			chooseListBtn[i-1].transform.localScale = Vector3.one;
		}
        if (chooseListTitleText.text != "")
        {
            chooseListTitleBack.transform.localScale = Vector3.one;
        }

		GameSlot.isMsgBoxOn = true;

	}

	IEnumerator MsgBoxOut2 ()
	{
		for (int i = 1; i <= listCount; i++) {
			chooseListBtn [i - 1].transform.localScale = Vector3.one;
		}
        if (chooseListTitleText.text != "")
        {
            chooseListTitleBack.transform.localScale = Vector3.one;
        }
		float elapsedTime = 0f;
		while (elapsedTime <= 0.5f) {
			for (int i = 1; i <= listCount; i++) {
				chooseListBtn [i - 1].transform.localScale = Vector3.Lerp (chooseListBtn [i - 1].transform.localScale, Vector3.zero, Mathf.Min (1f, 15f * Time.deltaTime));
			}
			// The title backing always shrinks; when the title was empty it is already at zero, so
			// this changes nothing.
			chooseListTitleBack.transform.localScale = Vector3.Lerp (chooseListTitleBack.transform.localScale, Vector3.zero, Mathf.Min (1f, 15f * Time.deltaTime));

			yield return 0;
			elapsedTime += Time.deltaTime;
		}
		for (int i = 1; i <= listCount; i++) {
			chooseListBtn [i - 1].transform.localScale = Vector3.zero;
		}
		chooseListTitleBack.transform.localScale = Vector3.zero;

		GameSlot.isMsgBoxShowing = false;
		GameSlot.newMsgBoxList.RemoveAt (0);
	}


}
