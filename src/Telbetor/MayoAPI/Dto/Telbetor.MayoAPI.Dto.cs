/*
 * Plain data shapes for mediation adapters and SDK versions: an adapter groups its iOS pod entries
 * and Android package entries under one name, and an SDK version carries its release details plus
 * a registry record. Every property is get-only and no methods are declared, so the classes hold
 * no behavior.
 */
using System.Collections.Generic;

namespace Telbetor.MayoAPI.Dto
{
	public class MediationAdapterDto
	{
		public List<IosPodDto> PodInfo { get; }

		public List<AndroidPackageDto> AndroidPackagesInfos { get; }

		public string Name { get; }
	}

	public class IosPodDto
	{
		public string Name { get; }

		public string Version { get; }

		public string Source { get; }
	}

	public class AndroidPackageDto
	{
		public string Spec { get; }

		public string Repository { get; }
	}

	public class SDKVersionDto
	{
		public string Version { get; }

		public string Name { get; }

		public string Extension { get; }

		public short ToolVersionId { get; }

		public string Changelog { get; }

		public bool IsPreviewVersion { get; }

		public int PreviewIncrement { get; }

		public SdkRegistryDto Registry { get; }

		public string UnityPackageRegistryName { get; }

		public string UnityPackageRegistryVersion { get; }

		/// <summary>
		/// An array, unlike the List properties elsewhere, so its length stays fixed once assigned.
		/// </summary>
		public string[] PluginPaths { get; }
	}

	public class SdkRegistryDto
	{
		public string RegistryName { get; }

		public string RegistryUrl { get; }

		public List<string> Scopes { get; }
	}
}
