using UnityEngine;

namespace UI
{
    /// <summary>
    /// Edit panel of the selected decor item: apply, remove, and the rotation wheel. The wheel
    /// turns the item as it moves and sets the item's saved rotation when it snaps; Lean twists
    /// reach the wheel through OnLeanRotation*.
    /// </summary>
    public class ConfirmBuildPanel : MonoBehaviour
    {
        [SerializeField]
        private BaseButton _applyButton;
        [SerializeField]
        private BaseButton _removeButton;
        [SerializeField]
        private RotationWheel _rotationWheel;

        private DecorItemView _targetDecorView;

        public void Load()
        {
            _applyButton.AddListener(OnApplyButtonClick);
            _removeButton.AddListener(OnRemoveButtonClick);

            _rotationWheel.ValueChanged += OnWheelValueChanged;
            _rotationWheel.SnapValueChanged += OnWheelSnapValueChanged;

            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            _rotationWheel.ForceAnimationComplete();
            _targetDecorView = null;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A snap still running finishes on the previous item first; the wheel then takes the new
        /// item's rotation before the item is attached, so setting it does not turn the item.
        /// </summary>
        public void SetTargetDecorView(DecorItemView targetDecorView)
        {
            _rotationWheel.ForceAnimationComplete();

            _targetDecorView = null;
            _rotationWheel.Value = targetDecorView.GetRotY();
            _targetDecorView = targetDecorView;
        }

        public void OnLeanRotationStart()
        {
            _rotationWheel.OnLeanRotationStart();
        }

        public void OnLeanRotationStop()
        {
            _rotationWheel.OnLeanRotationStop();
        }

        public void OnLeanRotationChanged(float delta)
        {
            _rotationWheel.OnLeanRotationChanged(delta);
        }

        private void OnWheelValueChanged(float value)
        {
            if (_targetDecorView != null)
            {
                _targetDecorView.SetCurrentRotation(value);
            }
        }

        private void OnWheelSnapValueChanged(float snapValue)
        {
            if (_targetDecorView != null)
            {
                HouseEditorSceneManager.instance.RotateSelectedDecorItem((int)snapValue);
            }
        }

        /// <summary>
        /// The snap is finished before the commit, so the item is placed at its saved rotation.
        /// </summary>
        private void OnApplyButtonClick()
        {
            _rotationWheel.ForceAnimationComplete();
            HouseEditorSceneManager.instance.OnEditApplyButtonClick();
        }

        private void OnRemoveButtonClick()
        {
            HouseEditorSceneManager.instance.OnEditRemoveButtonClick();
        }
    }
}
