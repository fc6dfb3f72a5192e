using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CYVEREX.Framework.Audio;
using Microsoft.Xna.Framework.Audio;
using Xunit;
using Assert = Xunit.Assert;
using SoundEffect = CYVEREX.Framework.Audio.SoundEffect;
using XnaSoundEffect = Microsoft.Xna.Framework.Audio.SoundEffect;

namespace Tests.Audio
{
    // Needs OpenAL: run with ALSOFT_DRIVERS=null where there is no sound card.
    public class AudioServiceTests
    {
        // One second of silence, 16-bit mono.
        private static XnaSoundEffect SilentSound()
        {
            // 22050 samples of 2 bytes each at 22050 samples a second make 44100 bytes, which is
            // one second.
            return new XnaSoundEffect(new byte[22050 * 2], 22050, AudioChannels.Mono);
        }

        private static SoundEffect Effect(XnaSoundEffect sound, string category = null)
        {
            // Looped, so an instance never ends by itself while a test runs, and every Stopped
            // state the tests check comes from the service.
            return new SoundEffect(new Sound(sound, null, null)) { IsLooped = true, Category = category };
        }

        private static List<SoundInstance> Instances(AudioService service)
        {
            // Reads the service's private list by its field name, so renaming that field makes
            // GetField return null and every test here fail.
            var field = typeof(AudioService).GetField("playingOrPausingInstances", BindingFlags.NonPublic | BindingFlags.Instance);
            return (List<SoundInstance>)field.GetValue(service);
        }

        private static SoundEffectInstance InstanceOf(AudioService service, SoundEffect effect)
        {
            // Single also checks that the effect owns exactly one instance; none or two throw.
            return Instances(service).Single(i => i.GetSoundEffect() == effect).GetInstance();
        }

        [Fact]
        public void PlayPauseResumeAndStopReachTheSoundInstance()
        {
            using (var service = new AudioService())
            {
                var effect = Effect(SilentSound());
                service.Play(effect);
                var instance = InstanceOf(service, effect);
                Assert.Equal(SoundState.Playing, effect.State);
                Assert.Equal(SoundState.Playing, instance.State);

                service.Pause(effect);
                Assert.Equal(SoundState.Paused, effect.State);
                Assert.Equal(SoundState.Paused, instance.State);
                service.Resume(effect);
                Assert.Equal(SoundState.Playing, instance.State);
                service.Pause(effect);
                // Playing a paused effect continues its instance instead of starting another.
                service.Play(effect);
                Assert.Same(instance, InstanceOf(service, effect));
                Assert.Equal(SoundState.Playing, instance.State);

                // A stop that is not immediate gives the instance back on the next update.
                service.Stop(effect, false);
                Assert.Equal(SoundState.Stopped, effect.State);
                Assert.Single(Instances(service));
                service.Update();
                Assert.Empty(Instances(service));

                service.Play(effect);
                instance = InstanceOf(service, effect);
                // An immediate stop gives the instance back at once, without an update.
                service.Stop(effect, true);
                Assert.Equal(SoundState.Stopped, instance.State);
                Assert.Empty(Instances(service));
            }
        }

        [Fact]
        public void PastALimitTheOldestInstanceStops()
        {
            // Per sound: a1, a2 and a3 share one sound, so the third play stops a1. In all: a2, a3
            // and b make 3, so c stops the oldest, a2, leaving a3, b and c.
            using (var service = new AudioService { MaximumInstancesPerSound = 2, MaximumSoundInstancesCount = 3 })
            {
                var sound = SilentSound();
                var a1 = Effect(sound);
                var a2 = Effect(sound);
                var a3 = Effect(sound);
                // b and c each have their own sound, so they count only toward the total limit.
                var b = Effect(SilentSound());
                var c = Effect(SilentSound());

                service.Play(a1);
                service.Play(a2);
                service.Play(a3);
                Assert.Equal(new[] { SoundState.Stopped, SoundState.Playing, SoundState.Playing }, new[] { a1.State, a2.State, a3.State });

                service.Play(b);
                Assert.Equal(3, Instances(service).Count);
                service.Play(c);
                Assert.Equal(SoundState.Stopped, a2.State);
                Assert.Equal(new[] { a3, b, c }, Instances(service).Select(i => i.GetSoundEffect()));
                Assert.All(Instances(service), i => Assert.Equal(SoundState.Playing, i.GetInstance().State));
            }
        }

        [Fact]
        public void CategoryVolumeReachesPlayingInstancesOnUpdate()
        {
            using (var service = new AudioService())
            {
                var effects = new SoundEffectCategory("SoundEffects");
                var music = new SoundEffectCategory("Music") { Volume = 0.5f };
                service.SoundEffectCategories.Add(effects);
                service.SoundEffectCategories.Add(music);
                service.SoundEffectCategories.SetDefaultCategory("SoundEffects");
                var inDefault = Effect(SilentSound());
                // inDefault has no category, so it takes the volume of whichever category is the
                // default.
                var inMusic = Effect(SilentSound(), "Music");
                service.Play(inDefault);
                service.Play(inMusic);
                Assert.Equal(1f, InstanceOf(service, inDefault).Volume);
                Assert.Equal(0.5f, InstanceOf(service, inMusic).Volume);

                // Changing a category's volume reaches playing instances only on the next update.
                effects.Volume = 0.25f;
                service.Update();
                Assert.Equal(0.25f, InstanceOf(service, inDefault).Volume);
                Assert.Equal(0.5f, InstanceOf(service, inMusic).Volume);

                // Moving the default to Music gives the effect without a category Music's 0.5 on
                // the next update.
                service.SoundEffectCategories.SetDefaultCategory("Music");
                service.Update();
                Assert.Equal(0.5f, InstanceOf(service, inDefault).Volume);
            }
        }

        [Fact]
        public void PoolHandsBackAReleasedInstanceUntilItsTimeRunsOut()
        {
            using (var pool = new SoundInstancePool())
            {
                var sound = SilentSound();
                var instance = pool.GetInstance(sound);
                // While the first instance is out, the same sound gets a second, new one.
                Assert.NotSame(instance, pool.GetInstance(sound));
                pool.ReleaseInstance(sound, instance);
                // A released instance is handed out again only for the sound it was made from;
                // another sound object gets a new one.
                Assert.NotSame(instance, pool.GetInstance(SilentSound()));
                pool.Update();
                Assert.Same(instance, pool.GetInstance(sound));

                pool.ReleaseInstance(sound, instance);
                // With no keeping time, the next update disposes the released instance instead of
                // keeping it for reuse.
                pool.TimeToKeepAllocatedSoundsInstances = 0;
                pool.Update();
                Assert.True(instance.IsDisposed);
                Assert.NotSame(instance, pool.GetInstance(sound));
            }
        }
    }
}
