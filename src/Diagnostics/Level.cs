namespace MSLib.Diagnostics
{
    // 로그 레벨 (로그에는 (int)값이 출력된다)
    public enum Level
    {
        _2 = 2,
        _5 = 5,
        DEBUG
    }
}
