// Runs the HTTP stand-in on its own (for the host example): prints the base address to set as
// IMSERVICE_*_BASE and serves until Enter is pressed.
using System;

namespace IMServiceStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (var http = new HttpStandIn(args.Length > 0 ? int.Parse(args[0]) : 0))
            {
                http.Me["slack"] = new Person { Id = "U0ME", Name = "Stand-in User", FirstName = "Stand-in", LastName = "User", Email = "me@slack.example" };
                http.SlackMembers.Add(new Person { Id = "U0AMY", Name = "Amy Wong", FirstName = "Amy", LastName = "Wong", Email = "amy@slack.example" });
                Console.WriteLine(http.BaseAddress);
                Console.ReadLine();
            }
        }
    }
}
