using System;

namespace foam_cswrapper
{
    // FRAME ONLY: the foam work package replaces this body.
    public class CsFoamConnection
    {
        public CsFoamConnection(string connection) { throw new NotImplementedException(); }
        public bool isOk() { return false; }
        public bool sendData(ref CsFoamDataUnit data) { return false; }
        public bool receiveData(CsFoamDataUnit target) { return false; }
        public bool receiveDataTimeout(ref CsFoamDataUnit target, int timeout) { return false; }
        public void disconnectFromServer() { }
    }
}
