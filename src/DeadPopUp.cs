using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after the player's death. Resurrecting for a black mark reloads the island with the
/// inventory kept; respawning after an ad leaves everything in a corpse on the island and starts
/// again where the raft is docked.
/// </summary>
public class DeadPopUp : PopUp
{
    [SerializeField] private Button _ressurectButton;
    [SerializeField] private Button _respawnButton;

    public void Show()
    {
        _ressurectButton.onClick.RemoveAllListeners();
        _ressurectButton.onClick.AddListener(RessurectByBlackMark);

        _respawnButton.onClick.RemoveAllListeners();
        _respawnButton.onClick.AddListener(Respawn);

        ShowWindow();
        transform.SetAsLastSibling();
    }

    /// <summary>
    /// Without a mark to spend the mark packs are offered instead, and the popup stays open.
    /// </summary>
    private void RessurectByBlackMark()
    {
        if (UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().RessurectByBlackLabel())
        {
            DisableWindow();
            SceneLoader.Load(SceneNames.CurrentScene);
        }
        else
        {
            SimpleUI.SimpleUI.Instance.GetOrCreate<BlackMarkPanel>().Show();
        }
    }

    private void Respawn()
    {
        AdsManager.Instance.ShowAdForRespawn(() =>
        {
            UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().RessurectForFree();
            DisableWindow();
            // RessurectForFree resets the raft travel, so this is the home island's scene.
            SceneLoader.Load(UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>().CurrentSceneName());
        });
    }
}
