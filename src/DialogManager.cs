/*
 * Shows one shared dialog panel whose text is looked up by ID in dialogTexts, with placeholders
 * [1], [2] and [3] replaced by arguments. Buttons are shown according to the entry's isOk and
 * isCancel flags. Because ShowDialogPanel clears every button listener, callers attach their own
 * handlers with SetOKButton or SetCancelButton after calling it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class DialogManager : MonoBehaviour
{
	public static DialogManager Instance;

	public GameObject dialogPanel;
	
	public TMP_Text textMeshText;
	
	public Button OKButton;
	public Button cancelButton;
	
	public List<DialogText> dialogTexts;

	/// <summary>
	/// Keeps the first instance; any later copy destroys its parent object and stops there.
	/// </summary>
	void Awake()
	{
		if (Instance == null)
			Instance = this;
		else
		{
			Destroy(transform.parent.gameObject);
			return;
		}
	}
	
	public void ShowDialogPanel(string ID,  string arg1="", string arg2="", string arg3="")
    {
		DialogText dialogText = dialogTexts.Find(x => x.ID == ID);
		 
		 dialogText.text = dialogText.text.Replace("[1]", arg1);
		 dialogText.text = dialogText.text.Replace("[2]", arg2);
		 dialogText.text = dialogText.text.Replace("[3]", arg3);
		 
		 textMeshText.text = dialogText.text;
		 
		 // Clearing both buttons stops handlers left over from an earlier dialog from firing.
		 OKButton.onClick.RemoveAllListeners();
		 cancelButton.onClick.RemoveAllListeners();
		 OKButton.gameObject.SetActive(dialogText.isOk);
		 cancelButton.gameObject.SetActive(dialogText.isCancel);
		 
		 // An OK-only dialog gets a default handler that just closes the panel; a caller may
		 // replace it afterwards.
		 if (dialogText.isOk && !dialogText.isCancel)
			 SetOKButton(() => {dialogPanel.SetActive(false);});
		 
		 dialogPanel.SetActive(true);
	}

	/// <summary>
	/// Replaces, rather than adds to, any existing OK handler.
	/// </summary>
	public void SetOKButton(UnityAction action) 
	{
		OKButton.onClick.RemoveAllListeners();
		OKButton.onClick.AddListener(action);
	}

	public void SetCancelButton(UnityAction action) 
	{
		cancelButton.onClick.RemoveAllListeners();
		cancelButton.onClick.AddListener(action);
	}
}
