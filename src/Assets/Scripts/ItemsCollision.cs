// An object the player touches, as PlayerCollision keeps it: its name and tag.
public class ItemsCollision
{
	public string Name;
	public string Tag;
}
