/// <summary>
/// Integer ids for goal types, compared with a goal's Type, switched on in ConditionDataFactory and
/// passed as event ids to CountByType. The ids from 1000 up serve as CountByType event ids, and
/// BELKA is both a goal id in the factory and an event id.
/// </summary>
public class ConditionDataType {
	public const int NONE = -1;

	public const int SCORE = 0;
	public const int GUIDE_VERT = 1;
	public const int GUIDE_HOR = 2;
	public const int SHELL = 3;
	public const int MARK = 4;
	public const int FOUR_BRICK_COMBO = 5;
	public const int FIVE_BRICK_COMBO = 6;
	public const int CRAWLING_UP = 7;
	public const int TREASURE = 8;
	public const int SPIDER = 9;
	public const int COLOR = 10;
	public const int CAT = 11;
	public const int SPIDER_COUNTABLE = 12;
	public const int SPRAWLER = 13;
	public const int WHALE = 14;
	public const int FOUNTAIN = 15;
	public const int TIMER_BOMB = 16;
	/// <summary>
	/// There is no constant for 17.
	/// </summary>
	public const int FLOWER_POT = 18;

	public const int SPIDER_PARTIAL = 1000;
	public const int CATERPILLAR_PARTIAL = 1001;

	public const int BELKA = 10000;
}
