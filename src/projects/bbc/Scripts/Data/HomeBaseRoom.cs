/*
 * The four home-base rooms, each with a music level in AvatarData.
 */
namespace BeastBreaker.Data {
    public enum HomeBaseRoom { Hearth, Kitchen, Forge, Cellar }
}
