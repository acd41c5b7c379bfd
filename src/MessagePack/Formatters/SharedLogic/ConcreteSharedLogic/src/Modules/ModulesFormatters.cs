/*
 * Supplies one MessagePack formatter per module state type. None of these classes adds members:
 * Serialize and Deserialize pass straight to DynamicFormatter's static formatter.
 * DynamicEnumResolver builds that formatter for enums and DynamicObjectResolver for everything
 * else, once per closed generic type. Nested members are looked up through the resolver passed in,
 * so a state that holds another of these types is written with whatever formatter that resolver
 * returns for it.
 */
namespace MessagePack.Formatters.SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// FabriqueState is an enum (Normal, Broken), so this formatter writes 0 or 1 rather than an
    /// array.
    /// </summary>
    public sealed class FabriqueStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.FabriqueState>
    {
    }

    /// <summary>
    /// EquipType has a byte underlying type, so the enum formatter writes slot values such as
    /// weapon as 4 and bag as 6, the same numbers used as equipment storage indexes.
    /// </summary>
    public sealed class EquipTypeFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipType>
    {
    }

    /// <summary>
    /// ActionType values are written as their position numbers, for example Travel as 4, so
    /// reordering that enum changes what older saves decode to.
    /// </summary>
    public sealed class ActionTypeFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActionType>
    {
    }

    public sealed class BlackMarkModuleStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.BlackMarkModuleState>
    {
    }

    public sealed class BrokenFabriquesStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.BrokenFabriquesState>
    {
    }

    public sealed class RecipeStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.RecipeState>
    {
    }

    public sealed class ActiveCraftFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ActiveCraft>
    {
    }

    public sealed class CraftStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.CraftState>
    {
    }

    public sealed class DailyRewardsStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.DailyRewardsState>
    {
    }

    public sealed class DebugStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.DebugState>
    {
    }

    public sealed class DropStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.DropState>
    {
    }

    public sealed class EquipmentModuleStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModuleState>
    {
    }

    /// <summary>
    /// Each formatter's cached inner formatter lives in a static field of its own
    /// DynamicFormatter&lt;T&gt; closure, so this one and FabriquesStateFormatter do not share it.
    /// </summary>
    public sealed class ConcreteFabriqueStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ConcreteFabriqueState>
    {
    }

    public sealed class FabriquesStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.FabriquesState>
    {
    }

    public sealed class SharedVector3Formatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SharedVector3>
    {
    }

    public sealed class IslandObjectFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObject>
    {
    }

    public sealed class IslandStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandState>
    {
    }

    public sealed class PlayerDieInfoFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.PlayerDieInfo>
    {
    }

    public sealed class IslandObjectStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectState>
    {
    }

    public sealed class EmptyStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.EmptyState>
    {
    }

    public sealed class MoneyModuleStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.MoneyModuleState>
    {
    }

    public sealed class ProVersionStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ProVersionState>
    {
    }

    public sealed class SavesMigrationModuleStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationModuleState>
    {
    }

    public sealed class ShopElementFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.ShopElement>
    {
    }

    public sealed class AllShopElementsFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.AllShopElements>
    {
    }

    public sealed class SkillpointsStateFormatter : DynamicFormatter<global::SharedLogic.ConcreteSharedLogic.src.Modules.SkillpointsState>
    {
    }
}
