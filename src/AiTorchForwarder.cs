/*
 * Counts how many torch renderers are currently visible, through a shared static counter, and
 * forwards each becoming-visible event to its AiTorch. AiTorch reads the counter to decide whether
 * to show itself.
 */
using UnityEngine;

public class AiTorchForwarder : MonoBehaviour {
    /// <summary>
    /// Shared by every forwarder, so each torch's decision depends on all the others.
    /// </summary>
    public static int NumberOfVisible { get; private set; }
    private AiTorch _torch;
    private bool _increased;

    public void Setup(AiTorch torch) {
        _torch = torch;
    }

    private void OnBecameVisible() {
        NumberOfVisible++;
        // Records that this instance added to the counter, so destruction can take its share back.
        _increased = true;

        if(_torch != null)
            _torch.TorchVisible();
    }

    private void OnBecameInvisible() {
        NumberOfVisible--;
        _increased = false;
    }

    private void OnDestroy() {
        // Keeps the shared count from drifting upward when a forwarder is destroyed while visible.
        if(_increased)
            OnBecameInvisible();
    }
}
