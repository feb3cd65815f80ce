/*
 * Panel showing an integer count, with a bank button that logs the click and opens the bank
 * window. Init hooks the click and deactivates the panel. Show reactivates it and triggers the
 * show animation. Hide only triggers the hide animation and leaves the object active. On
 * re-enable, _isShown picks the animator state.
 */
using UnityEngine;
using UnityEngine.UI;

public class HardPanel : MonoBehaviour
{
	[SerializeField] private Animator animator;
	[SerializeField] private Text countTF;
	[SerializeField] private BaseButton bankButton;
	[SerializeField] private Transform hardTransform;

	/// <summary>
	/// Read by OnEnable to jump to the idle or hidden animator state.
	/// </summary>
	bool _isShown = true;

	public void Init()
	{
		bankButton.AddListener(OnBankButtonClick);
		gameObject.SetActive(false);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		bankButton.Show();
		_isShown = true;

		if (animator != null)
		{
			animator.SetTrigger("needShow");
		}
	}

	public void Hide()
	{
		bankButton.Hide();
		_isShown = false;


		if (animator != null)
		{
			animator.SetTrigger("needHide");
		}
	}

	void OnBankButtonClick()
	{
		LogManager.Instance.Table.AddButtonClick(LogTable.ActionLogTable.ActionLogTableType.click_bank_button);
		WindowsManager.Instance.ShowBankWindow(null);
	}

	public void SetHard(int value)
	{
		if (countTF != null)
		{
			countTF.text = value.ToString();
		}
	}

	void OnDestroy()
	{
		// Removes every listener from the bank button, not only OnBankButtonClick.
		bankButton.RemoveAllListeners();
	}

	private void OnEnable()
	{
		if (animator != null)
		{
			animator.Play(_isShown ? "HardPanel_idle" : "HardPanel_hidden");
		}
	}

	public Transform GetHardTransform()
	{
		return hardTransform;
	}
}
