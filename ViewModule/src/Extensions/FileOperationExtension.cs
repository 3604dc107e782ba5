/*
 * Registers one compressor or decompressor instance per option type in a Prism container.
 * Reflection searches the executing assembly for a concrete class derived from
 * CompressorBase<TOption> or DecompressorBase<TOption>. That class is created with its
 * parameterless constructor, its options are set through the optional callback, and it is
 * registered as the single instance for its interface.
 */
using Prism.Ioc;
using System;
using System.Linq;
using System.Reflection;
using ViewModule.FileOperation.Implementations;
using ViewModule.FileOperation.Interfaces;
using ViewModule.FileOperation.Options;

namespace ViewModule.Extensions;

public static class FileOperationExtension
{

	public static void AddCompressor<TOption>(this IContainerRegistry registry, Func<TOption, TOption>? func = null) where TOption : BaseOptions, new()
	{
		Type implType = FindCompressorTypeFor<TOption>(typeof(CompressorBase<>));
		// A missing implementation throws at registration time rather than failing later when the
		// interface is resolved.
		if (null == implType) throw new InvalidOperationException($"未找到 {nameof(ICompressor<TOption>)}<{typeof(TOption).Name}> 的实现类");
        
		// The cast succeeds only if the class found implements ICompressor<TOption>.
		var compressor = (ICompressor<TOption>)Activator.CreateInstance(implType) ;
        compressor.ConfigureOptions(func);
        // RegisterInstance makes every resolve of ICompressor<TOption> return this same configured
        // object.
        registry.RegisterInstance(compressor);
	}

    private static Type FindCompressorTypeFor<TOption>(Type genericBaseTypeDefinition) where TOption : BaseOptions, new()
    {
        var currentAssembly = Assembly.GetExecutingAssembly();
        // For an option type T this closes the base type to CompressorBase<T>; IsAssignableFrom
        // then accepts subclasses at any depth.
        Type baseType = genericBaseTypeDefinition.MakeGenericType(typeof(TOption));
        // With several matches, the one returned depends on the order of GetTypes. Types that
        // cannot load (their base lives in an assembly that is missing) come back as null.
        Type[] types;
        try { types = currentAssembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { types = e.Types; }
        return types
                          .FirstOrDefault(t => t != null && t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t));
    }

    // AddDecompressor扩展方法
    public static void AddDecompressor<TOption>(this IContainerRegistry registry, Func<TOption, TOption>? func = null) where TOption : BaseOptions, new()
    {
        // The shared finder is reused here with the decompressor base type.
        Type implType = FindCompressorTypeFor<TOption>(typeof(DecompressorBase<>));

        if (null == implType) throw new InvalidOperationException($"未找到 {nameof(IDecompressor<TOption>)}<{typeof(TOption).Name}> 的实现类");

		var decompressor = (IDecompressor<TOption>)Activator.CreateInstance(implType);
		decompressor.ConfigureOptions(func);
		registry.RegisterInstance(decompressor);
	}
}
