// Stand-in for the game's ad manager, which is not rebuilt here (no ads are shown): only the
// GameState that DualGameManager sets when a match ends.
public static class Admanager
{
    public static int GameState;
}
