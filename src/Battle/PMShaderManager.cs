/// <summary>
/// The looks a character model is drawn with; the last one added shows.
/// </summary>
public static class PMShaderManager
{
    public enum EShaderType
    {
        Normal,
        Hurt,
        Buff,
    }
}
