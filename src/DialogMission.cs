/// <summary>
/// Dialog type that adds no members to DialogBase.
/// </summary>
public class DialogMission : DialogBase
{
}
