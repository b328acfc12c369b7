namespace NUpdater_COM.eLog
{
    /// <summary>
    /// Logger eLog (002) pod nazwą wołaną przez NUpdater_COM; ten sam logger i ten sam plik.
    /// </summary>
    public class kLog : global::eLog.kLog { }
}
