/*
 * Runs the decoder in File mode over each path given on the command line, skips files that
 * IsComplete rejects, prints every decoded line, then prints the collected msgs once at the end.
 */
using System;
using Utils;

namespace VD_NEW.Example
{
    /// <summary>
    /// 代替宿主程序:逐个文件调用IsComplete和Decode,输出结果行和msgs
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Decoder decoder = new Decoder();
            decoder.DecodeMethod = CommunicateWay.File;
            foreach (string path in args)
            {
                if (!decoder.IsComplete(path))
                {
                    Console.WriteLine("not complete, skipped: " + path);
                    continue;
                }
                foreach (string line in decoder.Decode(path))
                {
                    Console.WriteLine(line);
                }
            }
            // This runs after the loop, so the messages for all files print together after the
            // last result line.
            foreach (string msg in decoder.msgs)
            {
                Console.WriteLine(msg);
            }
        }
    }
}
