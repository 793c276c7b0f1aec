/*
 * Pairs an icon path, fixed at construction, with image bytes that stay null until they are set.
 */
namespace Linker.Storage.Contract.Model
{
	public class OnlineIcon
	{
		private readonly string _iconPath;
		private byte[] _abImage;
		
		
		public OnlineIcon(string iconPath)
		{
			_iconPath = iconPath;
		}
		
		
		public string IconPath => _iconPath;
		
		public byte[] Image
		{
			get => _abImage;
			
			set => _abImage = value;
		}
		
		public bool HaveImage => (_abImage != null);
	}
}
