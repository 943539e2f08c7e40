// One hint of a level as LevelXmlParser reads it: its id, position and the ground it points at.
public struct levelData
{
	public string Id;
	public float PosX;
	public float PosY;
	public float TargetX;
	public float TargetY;
}
