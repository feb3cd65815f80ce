/*
 * Reply shapes for the new and popular instadesign tops, read as arrays by
 * RequestInstadesignTopNew and RequestInstadesignTopPop; the popular one adds a total list.
 */
using System.Collections.Generic;

[System.Serializable]
public class InstadesignTopNewResponse
{
	public string _id;
	public int userId;
	public int level;
	public string name;
	public string title;

	public List<string> photos;
	public List<string> preview;
	public List<int> likes;
}

[System.Serializable]
public class InstadesignTopPopularResponse
{
	public string _id;
	public int userId;
	public int level;
	public string name;
	public string title;

	public List<string> photos;
	public List<string> preview;
	public List<int> likes;
	public List<int> total;
}
