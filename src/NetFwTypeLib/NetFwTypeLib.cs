using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
	[ComImport, Guid( "B5E64FFA-C2C5-444E-A301-FB5E00018050" ), TypeIdentifier]
	public interface INetFwAuthorizedApplication
	{
		string Name { [DispId( 1 )] [return: MarshalAs( UnmanagedType.BStr )] get; [DispId( 1 )] [param: In, MarshalAs( UnmanagedType.BStr )] set; }

		string ProcessImageFileName { [DispId( 2 )] [return: MarshalAs( UnmanagedType.BStr )] get; [DispId( 2 )] [param: In, MarshalAs( UnmanagedType.BStr )] set; }

		NET_FW_IP_VERSION_ IpVersion { [DispId( 3 )] get; [DispId( 3 )] [param: In] set; }

		NET_FW_SCOPE_ Scope { [DispId( 4 )] get; [DispId( 4 )] [param: In] set; }

		void _VtblGap1_2(); // RemoteAddresses

		bool Enabled { [DispId( 6 )] get; [DispId( 6 )] [param: In] set; }
	}

	[ComImport, Guid( "644EFD52-CCF9-486C-97A2-39F352570B30" ), TypeIdentifier]
	public interface INetFwAuthorizedApplications : IEnumerable
	{
		void _VtblGap1_1(); // Count

		[DispId( 2 )]
		void Add( [In, MarshalAs( UnmanagedType.Interface )] INetFwAuthorizedApplication app );
	}

	[ComImport, Guid( "F7898AF5-CAC4-4632-A2EC-DA06E5111AF2" ), TypeIdentifier]
	public interface INetFwMgr
	{
		INetFwPolicy LocalPolicy { [DispId( 1 )] [return: MarshalAs( UnmanagedType.Interface )] get; }
	}

	[ComImport, Guid( "D46D2478-9AC9-4008-9DC7-5563CE5536CC" ), TypeIdentifier]
	public interface INetFwPolicy
	{
		INetFwProfile CurrentProfile { [DispId( 1 )] [return: MarshalAs( UnmanagedType.Interface )] get; }
	}

	[ComImport, Guid( "174A0DDA-E9F9-449D-993B-21AB667CA456" ), TypeIdentifier]
	public interface INetFwProfile
	{
		void _VtblGap1_1(); // Type

		bool FirewallEnabled { [DispId( 2 )] get; [DispId( 2 )] [param: In] set; }

		void _VtblGap2_10(); // ExceptionsNotAllowed to Services

		INetFwAuthorizedApplications AuthorizedApplications { [DispId( 10 )] [return: MarshalAs( UnmanagedType.Interface )] get; }
	}

	[TypeIdentifier( "58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_VERSION_" )]
	public enum NET_FW_IP_VERSION_
	{
		NET_FW_IP_VERSION_V4 = 0,
		NET_FW_IP_VERSION_V6,
		NET_FW_IP_VERSION_ANY,
		NET_FW_IP_VERSION_MAX,
	}

	[TypeIdentifier( "58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_" )]
	public enum NET_FW_SCOPE_
	{
		NET_FW_SCOPE_ALL = 0,
		NET_FW_SCOPE_LOCAL_SUBNET,
		NET_FW_SCOPE_CUSTOM,
		NET_FW_SCOPE_MAX,
	}
}
