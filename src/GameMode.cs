/*
 * Game modes. Sandbox and every mode after it count as sandbox (LevelSettings.IsModeSandbox).
 */
public enum GameMode
{
    Template,
    Sandbox
}
