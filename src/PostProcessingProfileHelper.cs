/*
 * Exposes a post-processing profile as a public field set in the Unity inspector.
 */
using UnityEngine;
using UnityEngine.PostProcessing;


public class PostProcessingProfileHelper : MonoBehaviour
{
	public PostProcessingProfile profile;
}
