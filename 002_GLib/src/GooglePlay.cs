public class GooglePlay
{
}
