/// <summary>
/// The player characters; PlayerControl times each one's attack sounds by it.
/// </summary>
public enum Player
{
    BoldShiva,
    KungfuShiva,
    AmazingShiva,
    CoolShiva,
    SmartShiva,
    FriendlyShiva,
    BraveShiva,
    DynamicShiva,
    ChampShiva,
    SuperShiva,
    SportyShiva
};
