// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController and
// StateMachineBehaviour (Unity engine): no controller logic runs. The Animator keeps its parameters and a
// current state name that Play(state) sets; GetCurrentAnimatorStateInfo reports that state (IsName,
// fullPathHash). Hosts/tests move a window's animator to a state by calling Play themselves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		private readonly string m_Name;

		internal AnimatorStateInfo(string name, int layer)
		{
			m_Name = name ?? string.Empty;
			fullPathHash = Animator.StringToHash("Base Layer." + m_Name);
			shortNameHash = Animator.StringToHash(m_Name);
		}

		public int fullPathHash { get; }
		public int shortNameHash { get; }
		public float length => 0f;

		public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);

		// No controller asset exists, so states carry no tags.
		public bool IsTag(string tag) => false;
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly HashSet<string> m_Triggers = new HashSet<string>();
		private string m_State = string.Empty;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
		public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
		public void Play(string stateName, int layer, float normalizedTime) => m_State = stateName ?? string.Empty;

		public void StopPlayback() { }

		public void SetBool(string name, bool value) => m_Bools[name] = value;
		public bool GetBool(string name) => m_Bools.TryGetValue(name, out bool v) && v;
		public void SetInteger(string name, int value) => m_Ints[name] = value;
		public int GetInteger(string name) => m_Ints.TryGetValue(name, out int v) ? v : 0;
		public void SetFloat(string name, float value) => m_Floats[name] = value;
		public float GetFloat(string name) => m_Floats.TryGetValue(name, out float v) ? v : 0f;
		public void SetTrigger(string name) => m_Triggers.Add(name);
		public void ResetTrigger(string name) => m_Triggers.Remove(name);

		/// <summary>Stand-in: whether a trigger is set and not reset (there is no controller to consume it).</summary>
		public bool IsTriggerSet(string name) => m_Triggers.Contains(name);

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_State, layerIndex);

		// Unity's hash of a state or parameter name (CRC-32).
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, Animations.AnimatorControllerPlayable controller) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, Animations.AnimatorControllerPlayable controller) { }
	}
}
