// Stand-in for the Selnotor backend server (not available here): starts the server host with the
// command line's arguments, e.g. --urls http://127.0.0.1:5080.
namespace SelnotorServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServerHost.Create(args).Run();
        }
    }
}
