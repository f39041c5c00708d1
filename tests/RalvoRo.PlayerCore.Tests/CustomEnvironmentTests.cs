/*
 * Checks CustomEnvironment's parameter store: setting, removing and clearing fire the change
 * events only when the stored set really changes, and the JSON form rebuilds each value with its
 * original type.
 */
using RalvoRo.PlayerCore.Player;
using Xunit;

namespace RalvoRo.PlayerCore.Tests
{
    public class CustomEnvironmentTests
    {
        [Fact]
        public void ParametersAreSetReadRemovedAndClearedWithChangeEventsOnRealChangesOnly()
        {
            var env = new CustomEnvironment();
            int changes = 0;
            string lastJson = null;
            env.OnParametersChanged.AddListener(() => changes++);
            env.OnParameterJsonChanged.AddListener(json => lastJson = json);

            // Setting an equal value again, or using a null or empty key, is ignored, so only two
            // of these five calls count as changes.
            env.SetParameter("gravity", 9.8);
            env.SetParameter("gravity", 9.8);
            env.SetParameter("name", "lab");
            env.SetParameter(null, 1);
            env.SetParameter("", 1);
            Assert.Equal(2, changes);
            Assert.Equal(9.8, env.GetParameter("gravity"));
            Assert.Null(env.GetParameter(null));
            // The JSON event carries the whole parameter set, not just the last key.
            Assert.Equal("{\"gravity\":9.8,\"name\":\"lab\"}", lastJson);

            Assert.True(env.RemoveParameter("name"));
            Assert.False(env.RemoveParameter("name"));
            Assert.False(env.RemoveParameter(null));
            Assert.Equal(3, changes);

            // The first clear removes gravity. The second finds the set empty and fires nothing,
            // so the count rises by one.
            env.ClearAllParameters();
            env.ClearAllParameters();
            Assert.Equal(4, changes);
            Assert.Null(env.GetParameter("gravity"));
        }

        [Fact]
        public void ParameterJsonRoundTripKeepsEachValueType()
        {
            var env = new CustomEnvironment();
            env.SetParameter("count", 3);
            // A value beyond int range must come back as long and 3 as int, because Assert.Equal
            // on the boxed value also compares the type.
            env.SetParameter("big", 5000000000L);
            env.SetParameter("flag", true);
            env.SetParameter("text", "abc");
            env.SetParameter("ratio", 0.5);

            var copy = new CustomEnvironment();
            int changes = 0;
            copy.OnParametersChanged.AddListener(() => changes++);
            // Assigning the JSON replaces the set and fires a single change event; assigning the
            // same JSON again fires none.
            copy.ParameterJson = env.ParameterJson;

            Assert.Equal(1, changes);
            Assert.Equal(3, copy.GetParameter("count"));
            Assert.Equal(5000000000L, copy.GetParameter("big"));
            Assert.Equal(true, copy.GetParameter("flag"));
            Assert.Equal("abc", copy.GetParameter("text"));
            Assert.Equal(0.5, copy.GetParameter("ratio"));
            Assert.Equal(env.ParameterJson, copy.ParameterJson);

            copy.ParameterJson = env.ParameterJson;
            Assert.Equal(1, changes);
        }
    }
}
