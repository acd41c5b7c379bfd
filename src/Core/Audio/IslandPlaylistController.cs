/*
 * On Start, creates a MasterAudio playlist controller and switches it to the configured playlist
 * name, which is "Ambient" unless changed in the inspector.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Core.Audio
{
    public class IslandPlaylistController : MonoBehaviour
    {
        [SerializeField]
        private string _playListName = "Ambient";
        
        private PlaylistController _playlistController;

        private void Start()
        {
            _playlistController = MasterAudio.CreatePlaylistController().GetComponent<PlaylistController>();
            _playlistController.ChangePlaylist(_playListName, true);
        }
    }   
}
