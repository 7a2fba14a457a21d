// Runs the HTTP stand-in on its own (for the host example) with a Slack and a Google Chat
// account and their contacts: prints the base address to set as IMSERVICE_*_BASE and serves
// until its input ends; then prints the messages it received.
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
                http.Me["google"] = new Person { Id = "100", Name = "Stand-in User", Email = "me@gmail.example" };
                http.GoogleSpaces["spaces/AAA"] = Tuple.Create("Project Room", "SPACE", new[] { "100", "200" });
                Console.WriteLine(http.BaseAddress);
                Console.In.ReadToEnd();
                foreach (var message in http.Messages)
                    Console.WriteLine("received for {0}: {1}", message.Target, message.Text);
            }
        }
    }
}
