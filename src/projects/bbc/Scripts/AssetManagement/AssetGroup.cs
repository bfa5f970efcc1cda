/*
 * Groups an asset load can name; DialogueData is the only one.
 */
namespace BeastBreaker.AssetManagement {
    public enum AssetGroup { DialogueData }
}
