/// <summary>
/// Event keys that EventCenter listeners and broadcasters share across input, network and UI code.
/// </summary>
public enum EGameEvent
{
    PlayerInput = 0,
    ShowFootPrint = 1,
    ShowFootSound = 2,
    ShowRipple = 3,
    ShowMonologue = 4,
    ShowMessage = 5,
}
