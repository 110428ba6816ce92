/*
 * Checks that DogCheck.Init throws an ArgumentException whose message is the DogNotFound status
 * when no dongle answers.
 */
using System;
using Xunit;

namespace VisionUI.Tests
{
    public class DogCheckTests
    {
        [Fact]
        public void Init_refuses_when_no_dongle_answers()
        {
            var error = Assert.Throws<ArgumentException>(() => Dog.DogCheck.Init());
            Assert.Equal("DogNotFound", error.Message);
        }
    }
}
