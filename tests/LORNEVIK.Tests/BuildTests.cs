using System;
using Xunit;

namespace LORNEVIK.Tests
{
    public class BuildTests
    {
        [Fact]
        public void RunsUnderMono()
        {
            Assert.NotNull(Type.GetType("Mono.Runtime"));
        }
    }
}
