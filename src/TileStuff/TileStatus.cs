/*
 * Declares the four TileStatus values, with empty as the default value of zero.
 */
namespace TileStuff {
	public enum TileStatus { empty, farm, furniture, buildable };
}
