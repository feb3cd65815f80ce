/*
 * Debug form that sends a battle-set request built from a room number, two titles and two like
 * fields. Initialize wires the Apply and Cancel buttons, and OnDismiss removes those listeners
 * again. Apply parses the room first and uses isWorking to refuse a second send while one is
 * pending. On success the widget closes through its parent node.
 */
using UnityEngine;
using UnityEngine.UI;

using _GarmeRel.Scripts.Server.Requests;

namespace Garmerel.Log.Widget {
    public class BattleSetWidget : HUDWidget {

        [SerializeField]
        Button _applyBtn;

        [SerializeField]
        Button _cancelBtn;

        [SerializeField]
        InputField _inputRoom;

        [SerializeField]
        InputField _inputTitle1;

        [SerializeField]
        InputField _inputTitle2;

        [SerializeField]
        InputField _inputLike1;

        [SerializeField]
        InputField _inputLike2;

        /// <summary>
        /// Set to true just before a request is sent, and cleared in both the success and failure
        /// callbacks. Apply clicks made in between are ignored.
        /// </summary>
        bool isWorking;

        #region Life Cycle Functions

        public override void Initialize () {
            isWorking = false;
            _applyBtn.onClick.AddListener (TryGetPhotos);
            _cancelBtn.onClick.AddListener (OnClose);
            HUDDelegate.Instance.CloseHUD ();

        }

        public override void Draw () {

        }

        public override void OnDismiss () {
            base.OnDismiss ();
            
            _applyBtn.onClick.RemoveAllListeners();
            _cancelBtn.onClick.RemoveAllListeners ();
        }
        #endregion

        private void TryGetPhotos () {
            if (isWorking) return;

            int room;
            // A room that is not an integer, such as "12a" or empty text, logs a hint and sends
            // nothing.
            if (!int.TryParse(_inputRoom.text, out room)) {
                Debug.Log("Проверьте правильность заполнения полей");
                return;
            }

            isWorking = true;

            // The text fields go out as typed. Only the room is checked before sending.
            RequestBattleSet.Send(room, _inputTitle1.text, _inputTitle2.text, _inputLike1.text, _inputLike2.text, x => {
                isWorking = false;
                OnClose();
            }, () => {
                isWorking = false;
                Debug.Log("Проверьте правильность заполнения полей");
            });
        }

        private void OnRequestDone (EmptyResponse response) {
            Debug.Log (response);
        }

        private void OnClose () {
            ParentNode.DismissWidget ();
        }
    }
}
