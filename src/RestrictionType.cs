/// <summary>
/// Integer codes for level restriction kinds, plus a lookup from code to label. -1 maps to
/// "_none_", and any code outside the six constants maps to "unknown".
/// </summary>
public class RestrictionType
{
    public const int DEADLOCK = 5;
    public const int POINTS = 4;
    public const int TIME = 3;
    public const int TURN = 2;
    public const int BOMB = 1;
    public const int LOCUST = 0;

        public static string ResrictionName (int type)
        {
            switch (type) {
            case -1:
                return "_none_";
            case TIME:
                return "TIME";
            case TURN:
                return "TURN";
            case BOMB:
                return "BOMB";
            case DEADLOCK:
                return "DEADLOCK";
            case LOCUST:
                return "LOCUST";
            case POINTS:
                return "POINTS";
            }
            return "unknown";
        }
}
