using System; using UnityEngine;
class P { static void Main() { var sw = System.Diagnostics.Stopwatch.StartNew(); var w = new WWW("http://127.0.0.1:18458/x"); Console.WriteLine(w.error + " after " + sw.ElapsedMilliseconds + " ms"); } }
