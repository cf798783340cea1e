/// <summary>
/// Three named states, Init, NoConnectionToGS and GameOver, with values 0, 1 and 2.
/// </summary>
public enum PGManagerState
{
    Init,
    NoConnectionToGS,
    GameOver
}
