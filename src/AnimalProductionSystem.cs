/*
 * Runs hourly item production for one animal. Setup registers CheckProduction with the core loop's
 * hourly actions when the animal's data lists at least one product, and Dead unregisters it under
 * the same condition. Each hourly check counts hours while the feed level's integer value is below
 * the configured threshold. Once the minimum time has passed, it drops products either by chance
 * or, at the maximum time, unconditionally. Product creates one item per configured product entry,
 * hands the items to the animal's building and resets the counter.
 */
using UnityEngine;

public class AnimalProductionSystem : AiSystemBase
{
    private AnimalAgentManager animalManager_;
    /// <summary>
    /// Casts the base manager once and caches the result; if _manager is not an AnimalAgentManager
    /// the cast yields null and is retried on every access.
    /// </summary>
    protected AnimalAgentManager _animalManager { get { return this.animalManager_ ?? (this.animalManager_ = this._manager as AnimalAgentManager); } }

    public int TimeSinceLastProduction { get; private set; }
    /// <summary>
    /// Lets other code set the hour counter directly, and CheckProduction continues counting from
    /// that value.
    /// </summary>
    public void SetTimeSinceLastProduction( int timeSinceLastProduction) => this.TimeSinceLastProduction = timeSinceLastProduction;

    protected override void Setup()
    {
        // Returning here skips registration, so no hourly check ever runs for animal data id 2
        // while PetsManager.IsPtaki holds.
        if (PetsManager.IsPtaki && this._animalManager.AnimalData.Id == 2)
            return;

        if (this._animalManager.AnimalData.AnimalProducts.Products.Count > 0)
        {
            CoreLoop.Instance.RegisterHourAction(this.CheckProduction);
        }
    }

    private void CheckProduction()
    {
        if ((int)this._animalManager.AnimalFoodSystem.FeedLevel < (int)this._animalManager.AnimalData.AnimalProducts.FeedLevelRequiredForProductionGoing)
        {
            int hoursSinceLastProduction;
            // The counter is incremented before the threshold checks, so the first hour after a
            // drop is counted as 1.
            this.TimeSinceLastProduction = hoursSinceLastProduction = this.TimeSinceLastProduction + 1;
            // Example: with DropMinTime 3 and DropMaxTime 6, hours 1 and 2 return here, hours 3 to
            // 5 roll against ChanceToDropBeforeMaxTime, and hour 6 always produces.
            if (hoursSinceLastProduction < this._animalManager.AnimalData.AnimalProducts.DropMinTime)
            {
                return;
            }

            if (this.TimeSinceLastProduction >= this._animalManager.AnimalData.AnimalProducts.DropMaxTime)
            {
                this.Product();
            }
            else
            {
                // The float overload of Random.Range includes both ends, so a chance of 1 always
                // succeeds and a chance of 0 succeeds only on an exact 0 roll.
                if (UnityEngine.Random.Range(0f, 1f) <= this._animalManager.AnimalData.AnimalProducts.ChanceToDropBeforeMaxTime)
                {
                    this.Product();
                }
            }
        }
    }

    private void Product()
    {
        Item[] producedItems = new Item[this._animalManager.AnimalData.AnimalProducts.Products.Count];
        for (int i = 0; i < producedItems.Length; i++)
        {
            // The int overload of Random.Range excludes its upper bound, so the +1 makes Max
            // inclusive; Min 1 and Max 3 give 1, 2 or 3.
            int amount = UnityEngine.Random.Range(this._animalManager.AnimalData.AnimalProducts.Products[i].Min, this._animalManager.AnimalData.AnimalProducts.Products[i].Max + 1);
            producedItems[i] = StaticTagFinder.ItemDatabase.CreateNewItem(this._animalManager.AnimalData.AnimalProducts.Products[i].Id, amount);
        }
        this._animalManager.Building.AddProducts(producedItems);
        this.TimeSinceLastProduction = 0;
    }

    protected override void Dead()
    {
        if (this._animalManager.AnimalData.AnimalProducts.Products.Count > 0)
        {
            CoreLoop.Instance.UnregisterHourAction(this.CheckProduction);
        }
    }
}
