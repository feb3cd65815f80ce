/*
 * A serializable profile block that shows the player's name, likes and work counts and lets the
 * user edit the name. An edited name is validated against the last name set, then either raised
 * through OnNameChange or written back into the field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ProfilePanel
{
    [SerializeField]
    private InputField playerName;
    [SerializeField]
    private Text playerRank;
    [SerializeField]
    private Text likesCount;
    [SerializeField]
    private Text workCount;

    public event Action<string> OnNameChange;

    private string _lastSetPlayerName;

    public void Load(string playerName, int playerRank, int likesCount, int workCount)
    {
        this.playerName.text = _lastSetPlayerName = playerName;
        this.playerRank.text = string.Empty;
        this.likesCount.text = likesCount.ToString();
        this.workCount.text = workCount.ToString();

        this.playerName.characterLimit = 20;
        this.playerName.onValidateInput += ValidateInputChar;

        // Removing listeners before adding one keeps a single end-edit handler however many times
        // Load runs.
        this.playerName.onEndEdit.RemoveAllListeners();
        this.playerName.onEndEdit.AddListener(DisptachNameChanged);
    }

    private void DisptachNameChanged(string newName)
    {
        string validName = InputValidator.GetValidInputString(newName, _lastSetPlayerName);

        // A changed valid name with a subscriber is only raised, and the field keeps the typed
        // text until the owner calls SetName; otherwise the field shows the validated name and the
        // baseline stays the same.
        if (OnNameChange != null && validName != _lastSetPlayerName)
        {
            OnNameChange(validName);
        }
        else
        {
            playerName.text = validName;
        }
    }

    private char ValidateInputChar(string text, int charIndex, char addedChar)
    {
        return InputValidator.GetValidForUserName(addedChar);
    }

    public void SetName(string playerName)
    {
        // The baseline for the next comparison in DisptachNameChanged.
        this.playerName.text = _lastSetPlayerName = playerName;
    }

    public void SetLikeCount(int value)
    {
        likesCount.text = value.ToString();
    }

    public void SetWorkCount(int value)
    {
        workCount.text = value.ToString();
    }
}
