// Stand-in for the phone: reads commands from standard input and prints the screen as text.
using System;

namespace talreZa.Commerce.Device
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            phone.Start();
            Console.WriteLine(phone.Show());
            Console.WriteLine(">");
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(phone.Execute(line));
                }
                Console.WriteLine(">");
            }
        }
    }
}
