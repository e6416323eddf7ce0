/*
 * SelfDestroy is added by its name and its two timers are set by reflection. Frames are then run
 * to check when the object or only the component disappears, and what happens to a
 * ParticleEmitter's emit flag.
 */
using UnityEngine;
using Xunit;

public class SelfDestroyTests
{
    static Component Make(GameObject go, float timeToDestroy, float timeToStopEmit)
    {
        // The type is named only as a string, so its public fields are reached through reflection.
        Component c = go.AddComponent("SelfDestroy");
        c.GetType().GetField("timeToDestroy").SetValue(c, timeToDestroy);
        c.GetType().GetField("timeToStopEmit").SetValue(c, timeToStopEmit);
        return c;
    }

    [Fact]
    public void ObjectIsGoneAfterTimeToDestroy()
    {
        Game.Start(null);
        var go = new GameObject("sfx");
        Make(go, 1f, 5f);
        // Destruction falls between frame 25 and frame 35 after adding.
        Game.Frames(25);
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(go != null);
        Game.Frames(10);
        Assert.True(go == null);
    }

    [Fact]
    public void EmitterStopsOnceAfterTimeToStopEmit()
    {
        Game.Start(null);
        var go = new GameObject("sfx");
        var emitter = go.AddComponent<ParticleEmitter>();
        // A timeToDestroy of 0 leaves the object alive, as the final asserts show.
        Component c = Make(go, 0f, 0.5f);
        Game.Frames(10);
        Assert.True(emitter.emit);
        Game.Frames(10);
        Assert.False(emitter.emit);
        // Re-enabled emitting stays on, because the component has already removed itself after
        // stopping once.
        emitter.emit = true;
        Game.Frames(30);
        Assert.True(emitter.emit);
        Assert.True(c == null);
        Assert.True(go != null);
    }

    [Fact]
    public void ZeroTimeToStopEmitRemovesOnlyTheComponent()
    {
        Game.Start(null);
        var go = new GameObject("sfx");
        var emitter = go.AddComponent<ParticleEmitter>();
        // With both times at zero the component goes within two frames and the emitter is left
        // emitting.
        Component c = Make(go, 0f, 0f);
        Game.Frames(2);
        Assert.True(c == null);
        Assert.True(go != null && emitter != null && emitter.emit);
    }
}
