// Stand-in for Google Play Games plugin for Unity (GooglePlayGames): the events client of
// PlayGamesPlatform.Events (the game's csharp-all-combined_.cs declares the IEventsClient interface
// itself, in its own assembly, so this stand-in is a class of its own). The user is never signed
// in here, so no event is sent.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesEventsClient
    {
        internal PlayGamesEventsClient()
        {
        }

        public void IncrementEvent(string eventId, uint stepsToIncrement)
        {
            Debug.Log("PlayGamesPlatform stand-in: not signed in, event " + eventId + " +" + stepsToIncrement + " not sent");
        }
    }
}
