namespace LorvoVel.Shared
{
    /// <summary>
    /// Описание месяца
    /// </summary>
    /// <param name="Index">Порядковый номер</param>
    /// <param name="Name">Полное наименование</param>
    /// <param name="ShortName">Короткое наименование</param>
    public record MonthInfo(int Index, string Name, string ShortName);
}
