/// <summary>
/// Three character poses; Stand is zero, so a default value means standing.
/// </summary>
public enum CharacterPose
{
    Stand,
    Crouch,
    Crawl
}
