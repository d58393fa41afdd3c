/*
 * Checks the music, sound and particle controllers through host commands, reading their effects
 * from the printed log, the AudioSource volumes and PlayerPrefs. Music runs for many frames so
 * that several tracks and fades appear. Sounds are played repeatedly to show that the clip and
 * pitch are chosen at random. A private clip list is emptied through reflection to reach the case
 * where a sound has no clips.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Music, sounds and particles.</summary>
public class AudioParticleTests : HostTest
{
    [Fact]
    public void MusicPlaysRandomTracksEndlesslyNeverTheSameTwiceInARowWithFades()
    {
        var source = Get<AudioSource>("MusicController");
        Run("frames 25");
        // After 25 frames the fade-in is under way; by frame 50 the full level of 0.4 is reached.
        Assert.InRange(source.volume, 0.15f, 0.25f);
        Run("frames 25");
        Assert.Equal(0.4f, source.volume, 3);

        Run("frames 2000");

        // Each line printed when a track starts gives one name, and 2000 frames must give at least
        // eight of them.
        string[] tracks = Regex.Matches(Printed, "MusicController plays (Track\\d)").Select(m => m.Groups[1].Value).ToArray();
        Assert.True(tracks.Length >= 8, string.Join(" ", tracks));
        // Zip pairs each track with the next one, so no two neighbours may be equal.
        Assert.True(tracks.Zip(tracks.Skip(1)).All(pair => pair.First != pair.Second), string.Join(" ", tracks));
    }

    [Fact]
    public void MusicAndSoundVolumesAreSetAppliedAndSaved()
    {
        Run("call MusicController SetMusicVolume 0.25", "call SoundsController SetSoundsVolume 0.5");
        // The source volume is the channel volume times the master volume, which starts at 0.8
        // here: 0.25 × 0.8 = 0.2 and 0.5 × 0.8 = 0.4. With the master at 0.5 below, they become
        // 0.125 and 0.25.
        Assert.Equal(0.2f, Get<AudioSource>("MusicController").volume, 3);
        Assert.Equal(0.4f, Get<AudioSource>("SoundsController").volume, 3);

        Run("call MusicController SetMasterVolume 0.5", "call SoundsController SetMasterVolume 0.5");

        Assert.Equal(0.125f, Get<AudioSource>("MusicController").volume, 3);
        Assert.Equal(0.25f, Get<AudioSource>("SoundsController").volume, 3);
        Assert.Equal((0.25f, 0.5f, 0.5f), (PlayerPrefs.GetFloat("MusicVolume"), PlayerPrefs.GetFloat("SoundsVolume"), PlayerPrefs.GetFloat("MasterVolume")));
    }

    [Fact]
    public void PlaySoundPlaysARandomClipAtARandomPitchAndNothingWithoutClips()
    {
        for (int i = 0; i < 20; i++) Run("call SoundsController PlaySound Lever");

        var plays = Regex.Matches(Printed, "SoundsController plays (Lever\\d) at pitch (\\S+)");
        Assert.Equal(20, plays.Count);
        Assert.Equal(2, plays.Select(m => m.Groups[1].Value).Distinct().Count());
        Assert.True(plays.Select(m => m.Groups[2].Value).Distinct().Count() > 2);
        // Pitches are parsed in the invariant culture, so the check does not depend on the test
        // machine's number format.
        Assert.All(plays, m => Assert.InRange(float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), 0.9f, 1.1f));

        // The private track list is indexed by the Sound value; emptying that entry's public Clips
        // field leaves BindingApply with no clips.
        var tracks = (IList)typeof(SoundsController).GetField("_tracks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SoundsController.Instance);
        var clips = (IList)tracks[(int)Sound.BindingApply].GetType().GetField("Clips").GetValue(tracks[(int)Sound.BindingApply]);
        clips.Clear();
        Run("call SoundsController PlaySound BindingApply");
        Assert.DoesNotContain("plays BindingApply", Printed);
    }

    [Fact]
    public void PlayParticleSpawnsByTypePlainScaledOrColouredAndNothingWithoutAPrefab()
    {
        Run("call ParticlesController PlayParticle Jump 1,2,0");
        Assert.Contains("Instantiated Jump(Clone) at (1.00, 2.00, 0.00)", Printed);

        Run("call ParticlesController PlayParticle Death 0,0,0 2,2,2");
        Assert.Equal(new Vector3(2f, 2f, 2f), Find("Death(Clone)").transform.localScale);

        Run("call ParticlesController PlayParticle LevelComplete 0,0,0 1,0,0,1");
        Assert.Equal(new Color(1f, 0f, 0f, 1f), Get<ParticleSystem>("LevelComplete(Clone)").main.startColor);

        Run("call ParticlesController PlayParticle Step 0,0,0");
        // Jump, Death and LevelComplete each instantiate once; Step has no prefab and adds
        // nothing.
        Assert.Equal(3, Count("Instantiated"));
    }
}
