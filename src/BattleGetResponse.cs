/*
 * Shape of a battle fetch reply: a house id, photo index and stamp, plus a list of items, each
 * pairing a user's id, name, platform id and level with a photo's url, title and preview.
 */
using System.Collections.Generic;

[System.Serializable]
public class BattleGetResponse
{
	public int					houseId;
	public int					photoIndex;
	public long						stamp;
	public List<BattleItem>		items;
}

[System.Serializable]
public class BattleItem
{
	public BattleUser			user;
	public BattlePhoto			photo;
}

[System.Serializable]
public class BattleUser
{
	public int _id;
	public string		name;
	public string		platformId;
	public int 			level;
}

[System.Serializable]
public class BattlePhoto
{
	public string		url;
	public string		title;
	public string		preview;
}
