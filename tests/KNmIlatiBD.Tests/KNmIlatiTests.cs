using System;
using System.Runtime.InteropServices;
using KNmIlatiBD;
using Xunit;


namespace KNmIlatiBD.Tests
{
    public class KNmIlatiTests
    {
        [Fact]
        public void LlamadaAntesDeSetAppserver_FallaComoCOMException()
        {
            KNmIlati servidor = new KNmIlati();
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
        }
    }
}
