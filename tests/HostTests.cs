using Xunit;

namespace Security.Tests
{
    public class Placeholder { [Fact] public void Builds() { } }
}
