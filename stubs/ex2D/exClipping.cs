// Stand-in for the ex2D sprite plug-in: the plane that clips the sprites under it.
public class exClipping : exPlane
{
}
