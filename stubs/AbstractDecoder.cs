// Plain stand-in for the host program's Decode library: only the members the decoder uses.
using System.Collections.Generic;
using Utils;

namespace Decode
{
    public abstract class AbstractDecoder
    {
        public List<string> msgs = new List<string>();
        public CommunicateWay DecodeMethod;

        public abstract List<string> Decode(string data);

        public abstract bool IsComplete(string data);
    }
}
