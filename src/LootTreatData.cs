/// <summary>
/// Has no fields; OpenAnyTreatPlatterRequirement only checks whether this data is present on a
/// participant.
/// </summary>
public class LootTreatData : EventData
{

}
