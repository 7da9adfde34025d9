/// <summary>
/// Roles a running instance can take: controller, main screen, client or server.
/// </summary>
public enum GameRole
{
    CONTROLLER,
    MAIN_SCREEN,
    CLIENT,
    SERVER
}
