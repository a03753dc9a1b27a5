using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests
{
    public class Dbg : EngineTest
    {
        readonly ITestOutputHelper o;
        public Dbg(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void D()
        {
            try { Resources.Load<CyveTix.Game.UI.UIElementList>("UIElementList"); } catch (Exception e) { o.WriteLine(e.ToString()); }
            Assert.True(false);
        }
    }
}
