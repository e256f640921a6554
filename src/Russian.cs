/// <summary>
/// Russian menu text: translate maps each supported Strings key to a fixed string and returns
/// string.Empty for any key it does not list.
/// </summary>
public class Russian : Language
{
    private static string CHALLENGE = "Игра";
    private static string PRACTICE = "Тренировка";
    private static string COSTUME = "Выбрать костюм";
    private static string SHOW_PATTERN = "Посмотреть трюки";
    private static string REMOVE_ADS = "Удалить приложение";

    public override string translate(Strings s)
    {
        switch (s)
        {
            case Strings.CHALLENGE:
                return CHALLENGE;
            case Strings.COSTUME:
                return COSTUME;
            case Strings.PRACTICE:
                return PRACTICE;
            case Strings.SHOW_PATTERN:
                return SHOW_PATTERN;
            case Strings.REMOVE_ADS:
                return REMOVE_ADS;
            default:
                return string.Empty;
        }
    }
}
