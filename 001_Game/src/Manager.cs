/// <summary>
/// A game manager that GameManager.Init starts once the tables and the clock are ready.
/// </summary>
public interface Manager
{
    void Init(GameManager gameManager);
}
