// Stand-in for the billing plugin's GoogleSkuInfo (a store listing). InAppManager reads none of its
// members and the billing stand-in lists no products, so it holds nothing.
public class GoogleSkuInfo
{
}
