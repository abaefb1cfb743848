namespace Example
{
    public static class Runner
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
