// Stand-in for the publisher SDK's custom constants; the game only holds a reference to one.
public partial class KetchappCustomConstants
{
}
