namespace VersionCheck
{
    /// <summary>
    /// Starts the program: "VersionCheck -host &lt;ip&gt; -port &lt;n&gt;".
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            return new VersionCheck.Main().Work(args);
        }
    }
}
