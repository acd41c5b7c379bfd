/*
 * Plays an audio clip from a throwaway GameObject created at a world position. Get builds that
 * holder with this command and an AudioSource and configures it through Init; Execute then starts
 * playback. With autoDestroy set, a coroutine waits for the clip's length and then calls Undo,
 * which destroys the holder.
 */
using System.Collections;
using UnityEngine;

namespace Core.Commands {
public class CmdPlaySound : MonoCommand {
    private AudioSource _audioSource;
    private AudioClip _audioClip;

    private bool _oneShot;
    private bool _autoDestroy;

    public static CmdPlaySound Get(Vector3 soundPos, AudioClip audioClip, bool oneShot, bool loop, bool autoDestroy, bool isStereo) {
        var holder = new GameObject("SoundPlayer");
        var command = holder.AddComponent<CmdPlaySound>();
        var source = holder.AddComponent<AudioSource>();
        holder.transform.position = soundPos;
        // isStereo true sets spatialBlend to 1, which is fully 3D in Unity; false sets it to 0,
        // which is 2D.
        source.spatialBlend = isStereo ? 1.0f : 0.0f;

        command.Init(audioClip, source, oneShot, loop, autoDestroy);

        return command;
    }

    private void Init(AudioClip audioClip, AudioSource audioSource, bool oneShot, bool loop, bool autoDestroy) {
        _audioClip = audioClip;
        _audioSource = audioSource;
        // Turning off playOnAwake means nothing plays until Execute is called.
        _audioSource.playOnAwake = false;
        _audioSource.clip = _audioClip;
        _audioSource.loop = loop;
        _oneShot = oneShot;
        _autoDestroy = autoDestroy;
    }

    public override void Execute() {
        if (_oneShot) {
            // PlayOneShot plays the clip on top of the source and ignores the source's clip and
            // loop settings.
            _audioSource.PlayOneShot(_audioClip);
        } else {
            _audioSource.Play();
        }

        if (_autoDestroy) {
            UndoAfterPlayEnds();
        }
    }

    public void UndoAfterPlayEnds() {
        StartCoroutine(UndoAfterPlay());
    }

    private IEnumerator UndoAfterPlay() {
        // WaitForSeconds uses scaled time, so a paused or slowed timeScale stretches the wait.
        yield return new WaitForSeconds(_audioClip.length);
        Undo();
    }

    public override void Undo() {
        // Undo destroys the whole holder, which takes the AudioSource and this component with it.
        if (gameObject != null) {
            Destroy(gameObject);
        }
    }
}
}
