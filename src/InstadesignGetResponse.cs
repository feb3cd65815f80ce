/*
 * One user's instadesign entry: user id, level, title and name, with lists of photo and preview
 * strings and int likes.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InstadesignGetResponse
{
	public int userId;
	public int level;
	public string title;
	public string name;

	public List<string> photos;
	public List<string> preview;
	public List<int> likes;
}
