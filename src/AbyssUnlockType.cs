/// <summary>
/// Unlock rule of an abyss hero; the number is the id of its text in the unlockType section.
/// </summary>
public enum AbyssUnlockType
{
    completeSurvey = 1, abyssRecordStage = 2, abyssTime = 3, beatTheMonsterTimes = 4,
    bigEndingGot = 5, eggEndingGot = 6, gameCompletePct = 7, normalEndingGot = 8, totalPlayTime = 9
}
