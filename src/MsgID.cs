/// <summary>
/// Holds integer message ID constants in three blocks by thousands digit: 1001 to 1007, 2001 to
/// 2004, and 3001 to 3002.
/// </summary>
public class MsgID
{
    public const int login         = 1001;
    public const int reconnect     = 1002;
    public const int retrans       = 1003;
    public const int heartbeat     = 1004;
    public const int logout        = 1005;
    public const int wizard        = 1006;
    public const int loginfail     = 1007;
    public const int user_update_base = 2001;
    public const int user_update_core = 2002;
    public const int update_ship  = 2003;
    public const int join_battle = 2004;
    public const int fight_ready = 3001;
    public const int fight_cancel = 3002;
}
