/// <summary>
/// Holds a scene identifier, a manager name string and an additive flag, all three set by the
/// constructor, where the flag defaults to false.
/// </summary>
internal class GameSceneData {

    public GameSceneId sceneId;
    public string managerNameInResources;
    public bool isAdditive;

    public GameSceneData(GameSceneId pSceneId, string pManagerName, bool pIsAdditive = false) {
        sceneId                 = pSceneId;
        managerNameInResources  = pManagerName;
        isAdditive              = pIsAdditive;
    }

}
