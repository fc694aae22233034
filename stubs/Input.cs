// Stand-in for the Unity engine's Input and KeyCode: what the host pressed for this frame. KeyCode
// keeps Unity's numbers for the keys src/ names and for the runs A..Z and Keypad0..Keypad9.
namespace UnityEngine {
    public enum KeyCode {
        Backspace = 8, Tab = 9, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        RightArrow = 275, LeftArrow = 276, LeftShift = 304
    }

    public static class Input {
        public static bool GetKeyDown(KeyCode key) => Host.down.Contains(key);
        public static bool GetKey(KeyCode key) => Host.held.Contains(key);
        public static bool anyKeyDown => Host.down.Count > 0;
        public static bool GetMouseButtonUp(int button) => button == 0 && Host.mouseUp;
        public static Vector2 mouseScrollDelta => Host.scroll;
    }
}
