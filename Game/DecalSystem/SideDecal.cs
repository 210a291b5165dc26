/*
 * The side of the model a decal is put on, given per DecalTarget.
 */
namespace DecalSystem
{
	public enum SideDecal
	{
		SD_FRONT,
		SD_BACK,
		SD_LEFT,
		SD_RIGHT
	}
}
