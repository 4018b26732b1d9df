using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections;

namespace snfs_cswrapper
{
    /// <summary>
    /// Class CsSnfsClient.
    /// </summary>
    public class CsSnfsClient 
		: IDisposable 
	{
		/// <summary>
		/// Both flags are shared by every instance. Is64Bit fills them lazily on first use.
		/// </summary>
		private static volatile bool bIs64Initialized=false;
		private static bool bIs64Bit=false;
        
        /// <summary>
        /// SNFS Log Level (only used for logfunc if installed in snfs_client C library
        /// </summary>
        public enum snfs_loglevel : int
        {
            /// <summary>
            /// Numbered from 1 upward, so SNFS_LOGDBG is 4.
            /// </summary>
            SNFS_LOGERROR = 1,
            SNFS_LOGWARNING,
            SNFS_LOGINFO,
            SNFS_LOGDBG     
        };

        /// <summary>
        /// File Seek Position (similar to c++ fseek parameter)
        /// </summary>
        public enum SeekOrigin : int
        {
            /// <summary>
            /// The values 0, 1 and 2 match the origin argument of snfs_fseek. FileLength relies on
            /// End being 2.
            /// </summary>
            Begin=0,
            Current=1,
            End=2
        };


		/// <summary>
		/// Each native function is imported twice under the same EntryPoint, once from "snfs" and
		/// once from "snfs64". The internal method below it dispatches on Is64Bit, so only the
		/// matching library is ever loaded. Strings go in as IntPtr, so callers must allocate and
		/// free the ANSI memory themselves.
		/// </summary>
		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_strerror")]
		static private extern IntPtr snfs32_strerror(Int32 errno);

		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_strerror")]
		static private extern IntPtr snfs64_strerror(Int32 errno);

		static internal IntPtr snfs_strerror(Int32 errno){
			if(Is64Bit){
				return snfs64_strerror(errno);
			}else{
				return snfs32_strerror(errno);
			}
		}

		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_errno")]
		static private extern Int32 snfs32_errno();
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_errno")]
		static private extern Int32 snfs64_errno();

		static internal Int32 snfs_errno(){
			if(Is64Bit){
				return snfs64_errno();
			}else{
				return snfs32_errno();
			}
		}

		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_mount")]
		static private extern Int32 snfs32_mount(IntPtr pathspec, IntPtr alias_path);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_mount")]
		static private extern Int32 snfs64_mount(IntPtr pathspec, IntPtr alias_path);
		
		static internal Int32 snfs_mount(IntPtr pathspec, IntPtr alias_path){
			if(Is64Bit){
				return snfs64_mount(pathspec, alias_path);
			}else{
				return snfs32_mount(pathspec, alias_path);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_mount_timeout")]
		static private extern Int32 snfs32_mount_timeout(IntPtr pathspec, IntPtr alias_path, UInt32 to_msec);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_mount_timeout")]
		static private extern Int32 snfs64_mount_timeout(IntPtr pathspec, IntPtr alias_path, UInt32 to_msec);
		
		static internal Int32 snfs_mount_timeout(IntPtr pathspec, IntPtr alias_path, UInt32 to_msec){
			if(Is64Bit){
				return snfs64_mount_timeout(pathspec, alias_path, to_msec);
			}else{
				return snfs32_mount_timeout(pathspec, alias_path, to_msec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_umount")]
		static private extern Int32 snfs32_umount(IntPtr alias_path);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_umount")]
		static private extern Int32 snfs64_umount(IntPtr alias_path);
		
		static internal Int32 snfs_umount(IntPtr alias_path){
			if(Is64Bit){
				return snfs64_umount(alias_path);
			}else{
				return snfs32_umount(alias_path);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_copy")]
		static private extern Int32 snfs32_copy(IntPtr src_pathspec, IntPtr dst_pathspec);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_copy")]
		static private extern Int32 snfs64_copy(IntPtr src_pathspec, IntPtr dst_pathspec);
		
		static internal Int32 snfs_copy(IntPtr src_pathspec, IntPtr dst_pathspec){
			if(Is64Bit){
				return snfs64_copy(src_pathspec, dst_pathspec);
			}else{
				return snfs32_copy(src_pathspec, dst_pathspec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_copy_timeout")]
		static private extern Int32 snfs32_copy_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, UInt32 to_msec);

		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_copy_timeout")]
		static private extern Int32 snfs64_copy_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, UInt32 to_msec);

		static internal Int32 snfs_copy_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, UInt32 to_msec){
			if(Is64Bit){
				return snfs64_copy_timeout(src_pathspec, dst_pathspec, to_msec);
			}else{
				return snfs32_copy_timeout(src_pathspec, dst_pathspec, to_msec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fopen")]
		static private extern IntPtr snfs32_fopen(IntPtr pathspec, IntPtr mode);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fopen")]
		static private extern IntPtr snfs64_fopen(IntPtr pathspec, IntPtr mode);
		
		static internal IntPtr snfs_fopen(IntPtr pathspec, IntPtr mode){
			if(Is64Bit){
				return snfs64_fopen(pathspec, mode);
			}else{
				return snfs32_fopen(pathspec, mode);
			}
		}
		

		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fopen_timeout")]
		static private extern IntPtr snfs32_fopen_timeout(IntPtr pathspec, IntPtr mode, UInt32 to_msec);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fopen_timeout")]
		static private extern IntPtr snfs64_fopen_timeout(IntPtr pathspec, IntPtr mode, UInt32 to_msec);
		
		static internal IntPtr snfs_fopen_timeout(IntPtr pathspec, IntPtr mode, UInt32 to_msec){
			if(Is64Bit){
				return snfs64_fopen_timeout(pathspec, mode, to_msec);
			}else{
				return snfs32_fopen_timeout(pathspec, mode, to_msec);
			}
		}
		

		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fclose")]
		static private extern Int32 snfs32_fclose(IntPtr filepointer);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fclose")]
		static private extern Int32 snfs64_fclose(IntPtr filepointer);
		
		static internal Int32 snfs_fclose(IntPtr filepointer){
			if(Is64Bit){
				return snfs64_fclose(filepointer);
			}else{
				return snfs32_fclose(filepointer);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fgets")]
		static private extern IntPtr snfs32_fgets(IntPtr buffer, UInt32 readlen, IntPtr filepointer);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fgets")]
		static private extern IntPtr snfs64_fgets(IntPtr buffer, UInt32 readlen, IntPtr filepointer);
		
		static internal IntPtr snfs_fgets(IntPtr buffer, UInt32 readlen, IntPtr filepointer){
			if(Is64Bit){
				return snfs64_fgets(buffer, readlen, filepointer);
			}else{
				return snfs32_fgets(buffer, readlen, filepointer);
			}
		}


		/// <summary>
		/// Takes an item size and an item count, and returns a count as UInt32. ReadFile passes 1024
		/// items of one byte, so the result is a byte count.
		/// </summary>
		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fread")]
		static private extern UInt32 snfs32_fread(IntPtr buffer, UInt32 size, UInt32 count, IntPtr filepointer);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fread")]
		static private extern UInt32 snfs64_fread(IntPtr buffer, UInt32 size, UInt32 count, IntPtr filepointer);
		
		static internal UInt32 snfs_fread(IntPtr buffer, UInt32 size, UInt32 count, IntPtr filepointer){
			if(Is64Bit){
				return snfs64_fread(buffer, size, count, filepointer);
			}else{
				return snfs32_fread(buffer, size, count, filepointer);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fputs")]
		static private extern Int32 snfs32_fputs(IntPtr buffer, IntPtr filepointer);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fputs")]
		static private extern Int32 snfs64_fputs(IntPtr buffer, IntPtr filepointer);
		
		static internal Int32 snfs_fputs(IntPtr buffer, IntPtr filepointer){
			if(Is64Bit){
				return snfs64_fputs(buffer, filepointer);
			}else{
				return snfs32_fputs(buffer, filepointer);
			}
		}

		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_ftello")]
		static private extern Int64 snfs32_ftello(IntPtr filepointer);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_ftello")]
		static private extern Int64 snfs64_ftello(IntPtr filepointer);
		
		static internal Int64 snfs_ftello(IntPtr filepointer){
			if(Is64Bit){
				return snfs64_ftello(filepointer);
			}else{
				return snfs32_ftello(filepointer);
			}
		}


		/// <summary>
		/// The offset is Int32, so a single seek moves at most Int32.MaxValue bytes. ftello reports
		/// the position as Int64.
		/// </summary>
		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fseek")]
		static private extern Int32 snfs32_fseek(IntPtr filepointer, Int32 offset, Int32 origin);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fseek")]
		static private extern Int32 snfs64_fseek(IntPtr filepointer, Int32 offset, Int32 origin);
		
		static internal Int32 snfs_fseek(IntPtr filepointer, Int32 offset, Int32 origin){
			if(Is64Bit){
				return snfs64_fseek(filepointer, offset, origin);
			}else{
				return snfs32_fseek(filepointer, offset, origin);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fwrite")]
		static private extern UInt32 snfs32_fwrite(IntPtr buffer, UInt32 size, UInt32 count, IntPtr filepointer);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_fwrite")]
		static private extern UInt32 snfs64_fwrite(IntPtr buffer, UInt32 size, UInt32 count, IntPtr filepointer);
		
		static internal UInt32 snfs_fwrite(IntPtr buffer, UInt32 size, UInt32 count, IntPtr filepointer){
			if(Is64Bit){
				return snfs64_fwrite(buffer, size, count, filepointer);
			}else{
				return snfs32_fwrite(buffer, size, count, filepointer);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_stat")]
		static private extern Int32 snfs32_stat(IntPtr pathspec, ref str_snfs_stat status);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_stat")]
		static private extern Int32 snfs64_stat(IntPtr pathspec, ref str_snfs_stat status);
		
		static internal Int32 snfs_stat(IntPtr pathspec, ref str_snfs_stat status){
			if(Is64Bit){
				return snfs64_stat(pathspec, ref status);
			}else{
				return snfs32_stat(pathspec, ref status);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_stat_timeout")]
		static private extern Int32 snfs32_stat_timeout(IntPtr pathspec, ref str_snfs_stat status, UInt32 to_msec);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_stat_timeout")]
		static private extern Int32 snfs64_stat_timeout(IntPtr pathspec, ref str_snfs_stat status, UInt32 to_msec);
		
		static internal Int32 snfs_stat_timeout(IntPtr pathspec, ref str_snfs_stat status, UInt32 to_msec){
			if(Is64Bit){
				return snfs64_stat_timeout(pathspec, ref status, to_msec);
			}else{
				return snfs32_stat_timeout(pathspec, ref status, to_msec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_opendir")]
		static private extern IntPtr snfs32_opendir(IntPtr pathspec);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_opendir")]
		static private extern IntPtr snfs64_opendir(IntPtr pathspec);
		
		static internal IntPtr snfs_opendir(IntPtr pathspec){
			if(Is64Bit){
				return snfs64_opendir(pathspec);
			}else{
				return snfs32_opendir(pathspec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_opendir_timeout")]
		static private extern IntPtr snfs32_opendir_timeout(IntPtr pathspec, UInt32 to_msec);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_opendir_timeout")]
		static private extern IntPtr snfs64_opendir_timeout(IntPtr pathspec, UInt32 to_msec);
		
		static internal IntPtr snfs_opendir_timeout(IntPtr pathspec, UInt32 to_msec){
			if(Is64Bit){
				return snfs64_opendir_timeout(pathspec, to_msec);
			}else{
				return snfs32_opendir_timeout(pathspec, to_msec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_closedir")]
		static private extern Int32 snfs32_closedir(IntPtr directorypointer);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_closedir")]
		static private extern Int32 snfs64_closedir(IntPtr directorypointer);
		
		static internal Int32 snfs_closedir(IntPtr directorypointer){
			if(Is64Bit){
				return snfs64_closedir(directorypointer);
			}else{
				return snfs32_closedir(directorypointer);
			}
		}
		
		/// <summary>
		/// result is written back by the native call. GetDirectoryContent treats a value of zero
		/// or below as the end of the listing.
		/// </summary>
		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_readdir")]
		static private extern Int32 snfs32_readdir(IntPtr directorypointer, IntPtr buffer, ref IntPtr result);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_readdir")]
		static private extern Int32 snfs64_readdir(IntPtr directorypointer, IntPtr buffer, ref IntPtr result);
		
		static internal Int32 snfs_readdir(IntPtr directorypointer, IntPtr buffer, ref IntPtr result){
			if(Is64Bit){
				return snfs64_readdir(directorypointer, buffer, ref result);
			}else{
				return snfs32_readdir(directorypointer, buffer, ref result);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_remove")]
		static private extern Int32 snfs32_remove(IntPtr pathspec);

		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_remove")]
		static private extern Int32 snfs64_remove(IntPtr pathspec);

		static internal Int32 snfs_remove(IntPtr pathspec){
			if(Is64Bit){
				return snfs64_remove(pathspec);
			}else{
				return snfs32_remove(pathspec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_remove_timeout")]
		static private extern Int32 snfs32_remove_timeout(IntPtr pathspec, UInt32 to_msec);

		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_remove_timeout")]
		static private extern Int32 snfs64_remove_timeout(IntPtr pathspec, UInt32 to_msec);

		static internal Int32 snfs_remove_timeout(IntPtr pathspec, UInt32 to_msec){
			if(Is64Bit){
				return snfs64_remove_timeout(pathspec, to_msec);
			}else{
				return snfs32_remove_timeout(pathspec, to_msec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_rename")]
		static private extern Int32 snfs32_rename(IntPtr src_pathspec, IntPtr dst_pathspec);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_rename")]
		static private extern Int32 snfs64_rename(IntPtr src_pathspec, IntPtr dst_pathspec);
		
		static internal Int32 snfs_rename(IntPtr src_pathspec, IntPtr dst_pathspec){
			if(Is64Bit){
				return snfs64_rename(src_pathspec, dst_pathspec);
			}else{
				return snfs32_rename(src_pathspec, dst_pathspec);
			}
		}

		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_rename_timeout")]
		static private extern Int32 snfs32_rename_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, UInt32 to_msec);
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_rename_timeout")]
		static private extern Int32 snfs64_rename_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, UInt32 to_msec);
		
		static internal Int32 snfs_rename_timeout(IntPtr src_pathspec, IntPtr dst_pathspec, UInt32 to_msec){
			if(Is64Bit){
				return snfs64_rename_timeout(src_pathspec, dst_pathspec, to_msec);
			}else{
				return snfs32_rename_timeout(src_pathspec, dst_pathspec, to_msec);
			}
		}


		[DllImport("snfs", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_unset_logfunc")]
		static private extern Int32 snfs32_unset_logfunc();
		
		[DllImport("snfs64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi, EntryPoint = "snfs_unset_logfunc")]
		static private extern Int32 snfs64_unset_logfunc();
		
		static internal Int32 snfs_unset_logfunc(){
			if(Is64Bit){
				return snfs64_unset_logfunc();
			}else{
				return snfs32_unset_logfunc();
			}
		}


		/// <summary>
		/// Picks the native library once per process from the pointer size. Size 4 routes every
		/// call to "snfs", and size 8 routes it to "snfs64". Any other size leaves bIs64Bit false,
		/// so the 32-bit library is used.
		/// </summary>
		static private bool Is64Bit{
			get
			{
				if(!bIs64Initialized)
				{
					if(System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr))==4){
						bIs64Bit=false;
					}else if(System.Runtime.InteropServices.Marshal.SizeOf(typeof(IntPtr))==8){
						bIs64Bit=true;
					}
					// The flag is set after the size test, so a thread that sees it also sees
					// bIs64Bit. Later reads then return the cached bIs64Bit without checking
					// Marshal.SizeOf again.
					bIs64Initialized=true;
				}
				return bIs64Bit;
			}
		}
        /// <summary>
        /// Passed by ref to snfs_stat and snfs_stat_timeout, which fill it in place. Field order
        /// and types must match the native stat structure, or the native call writes into the wrong
        /// fields.
        /// </summary>
        internal struct str_snfs_stat
        {
            internal UInt16 st_mode;
            internal Int64 st_size;
            internal UInt64 st_mtime;
            internal UInt64 st_atime;
            internal UInt64 st_ctime;
        };

        internal string m_sAlias;
        private IntPtr m_pAlias = IntPtr.Zero;

        /// <summary>
        /// The SNFS alias specified in the Mount command
        /// </summary>
        public string Alias
        {
            get { return m_sAlias; }
            // Keeps an unmanaged ANSI copy of the alias in step with the string, for use by
            // snfs_umount. The old copy is freed before a new one is allocated. Setting null frees
            // it and leaves no copy.
            set
            {
                m_sAlias = value;
                if (m_pAlias != IntPtr.Zero) { Marshal.FreeHGlobal(m_pAlias); m_pAlias = IntPtr.Zero; }
                if (value != null) m_pAlias = Marshal.StringToHGlobalAnsi(value);
            }
        }

        private IntPtr AliasPtr
        {
            get { return m_pAlias; }
        }

        ////////////////////////////////////////
        // Constructor / Destructor
        ////////////////////////////////////////
        /// <summary>
        /// local use
        /// </summary>
        public CsSnfsClient()
        {
        }

        /// <summary>
        /// Constructor which automatically executes a local mount
        /// </summary>
        /// <param name="arg_sPath">local path</param>
        /// <param name="arg_sAlias">alias to use</param>
        public CsSnfsClient(string arg_sPath, string arg_sAlias)
        {
            // The constructors ignore the result of Mount. Callers should check isData to learn
            // whether the mount succeeded.
            this.Mount(arg_sPath, arg_sAlias);
        }
        /// <summary>
        /// Constructor which automatically executes a local mount using a default alias
        /// </summary>
        /// <param name="arg_sPath">local path</param>
        public CsSnfsClient(string arg_sPath)
        {
            this.Mount(arg_sPath);
        }
        /// <summary>
        /// Constructor which automatically executes a lan mount
        /// </summary>
        /// <param name="arg_sRemoteHost">remote host/IP</param>
        /// <param name="arg_sRemotePort">remote port</param>
        /// <param name="arg_sRemoteAlias">remote SNFS alias</param>
        /// <param name="arg_sAlias">local SNFS alias</param>
        public CsSnfsClient(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias, string arg_sAlias)
        {
            this.Mount(arg_sRemoteHost, arg_sRemotePort, arg_sRemoteAlias, arg_sAlias);
        }
        /// <summary>
        /// Constructor which automatically executes a lan mount using a default local alias
        /// </summary>
        /// <param name="arg_sRemoteHost">remote host/IP</param>
        /// <param name="arg_sRemotePort">remote port</param>
        /// <param name="arg_sRemoteAlias">remote SNFS alias</param>
        public CsSnfsClient(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias)
        {
            this.Mount(arg_sRemoteHost, arg_sRemotePort, arg_sRemoteAlias);
        } 
        
        /// <summary>
        /// Destructor
        /// </summary>
        ~CsSnfsClient()
        {
            // Runs on the finalizer thread and may make a native unmount call there if the
            // instance was never disposed.
            Dispose();
        }

        /// <summary>
        /// Execute an SNFS unmount if necessary
        /// </summary>
        public void Dispose()
        {
            // Unmounts only while an alias is set. Dispose does not suppress finalization, so the
            // finalizer still runs later, but by then the alias is cleared and nothing happens.
            if (this.isData()) this.UMount();
        }

        /// <summary>
        /// Checks if a mount was executed
        /// </summary>
        /// <returns></returns>
        public bool isData()
        {
            // An empty alias counts the same as no mount.
            return !String.IsNullOrEmpty(this.Alias);
        }


        /// <summary>
        /// Execute an SNFS mount (local)
        /// </summary>
        /// <param name="arg_sPath">local path</param>
        /// <param name="arg_sAlias">local alias</param>
        /// <returns></returns>
        public bool Mount(string arg_sPath, string arg_sAlias)
        {
            return this.Mount(arg_sPath, arg_sAlias, 0);
        }

        /// <summary>
        /// Execute an SNFS mount (local)
        /// </summary>
        /// <param name="arg_sPath">local path</param>
        /// <param name="arg_sAlias">local alias</param>
        /// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
        /// <returns></returns>
        public bool Mount(string arg_sPath, string arg_sAlias, UInt32 timeout)
        {
            // Only one mount per instance is allowed: while an alias is set, every Mount overload
            // returns false without calling the library.
            if (this.isData()) return false;
            IntPtr pPath = Marshal.StringToHGlobalAnsi(arg_sPath);
            IntPtr pAlias = Marshal.StringToHGlobalAnsi(arg_sAlias);
            // A timeout of 0 is what the overloads without a timeout pass. Both ANSI strings are
            // freed right after the call, whatever the result.
            Int32 iResult = snfs_mount_timeout(pPath, pAlias, timeout);
            Marshal.FreeHGlobal(pPath);
            Marshal.FreeHGlobal(pAlias);
            if (iResult == 0)
            {
                // The alias is stored only on native success. isData, Dispose and UMount all
                // depend on it being set.
                this.Alias = arg_sAlias;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Execute an SNFS mount (local)
        /// </summary>
        /// <param name="arg_sPath">local path</param>
        /// <returns></returns>
        public bool Mount(string arg_sPath)
        {
            // Default alias is "ALIAS_" plus the path. For example, path "data" gives alias
            // "ALIAS_data".
            return Mount(arg_sPath, "ALIAS_" + arg_sPath);
        }

        /// <summary>
        /// Execute an SNFS mount (local)
        /// </summary>
        /// <param name="arg_sPath">local path</param>
        /// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
        /// <returns></returns>
        public bool Mount(string arg_sPath, UInt32 timeout)
        {
            return Mount(arg_sPath, "ALIAS_" + arg_sPath, timeout);
        }

        /// <summary>
        /// Execute an SNFS mount (LAN)
        /// </summary>
        /// <param name="arg_sRemoteHost">remote host/IP</param>
        /// <param name="arg_sRemotePort">remote port</param>
        /// <param name="arg_sRemoteAlias">remote alias</param>
        /// <param name="arg_sAlias">local alias</param>
        /// <returns></returns>
        public bool Mount(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias, string arg_sAlias)
        {
            // The LAN pathspec has the form "[host:port]/remoteAlias". For example, "srv", "7000"
            // and "share" give "[srv:7000]/share".
            return this.Mount("[" + arg_sRemoteHost + ":" + arg_sRemotePort + "]/" + arg_sRemoteAlias, arg_sAlias);
        }

        /// <summary>
        /// Execute an SNFS mount (LAN)
        /// </summary>
        /// <param name="arg_sRemoteHost">remote host/IP</param>
        /// <param name="arg_sRemotePort">remote port</param>
        /// <param name="arg_sRemoteAlias">remote alias</param>
        /// <param name="arg_sAlias">local alias</param>
        /// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
        /// <returns></returns>
        public bool Mount(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias, string arg_sAlias, UInt32 timeout)
        {
            return this.Mount("[" + arg_sRemoteHost + ":" + arg_sRemotePort + "]/" + arg_sRemoteAlias, arg_sAlias, timeout);
        }

        /// <summary>
        /// Execute an SNFS mount (LAN)
        /// </summary>
        /// <param name="arg_sRemoteHost">remote host/IP</param>
        /// <param name="arg_sRemotePort">remote port</param>
        /// <param name="arg_sRemoteAlias">remote alias</param>
        /// <returns></returns>
        public bool Mount(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias)
        {
            // The default local alias comes from the remote alias. In the example above it would
            // be "ALIAS_share".
            return this.Mount("[" + arg_sRemoteHost + ":" + arg_sRemotePort + "]/" + arg_sRemoteAlias, "ALIAS_" + arg_sRemoteAlias);
        }

        /// <summary>
        /// Execute an SNFS mount (LAN)
        /// </summary>
        /// <param name="arg_sRemoteHost">remote host/IP</param>
        /// <param name="arg_sRemotePort">remote port</param>
        /// <param name="arg_sRemoteAlias">remote alias</param>
        /// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
        /// <returns></returns>
        public bool Mount(string arg_sRemoteHost, string arg_sRemotePort, string arg_sRemoteAlias, UInt32 timeout)
        {
            return this.Mount("[" + arg_sRemoteHost + ":" + arg_sRemotePort + "]/" + arg_sRemoteAlias, "ALIAS_" + arg_sRemoteAlias, timeout);
        }
        
        /// <summary>
        /// Execute an SNFS unmount
        /// </summary>
        /// <returns></returns>
        public bool UMount()
        {
            if (this.isData())
            {
                // The native unmount is given the cached unmanaged alias copy, not a fresh one.
                if (snfs_umount(AliasPtr)==0)
                {
                    // Clearing Alias frees the unmanaged copy and makes isData false. On native
                    // failure the alias is kept, so the instance still counts as mounted and a
                    // later UMount or Dispose retries.
                    this.Alias = null;
                    return true;
                }
                return false;
            }
            // Nothing mounted counts as success.
            return true;
        }


		/// <summary>
		/// Remove library logging function
		/// </summary>
		/// <returns></returns>
		static public void UnsetLog()
		{
			// Static and not tied to a mount. It acts on the library chosen by Is64Bit.
			snfs_unset_logfunc();
		}

		#region Copy

		/// <summary>
		/// Copy a file from a foreign mount to or from the current mount
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_snfsClient"></param>
		/// <param name="arg_sDestination"></param>
		/// <returns></returns>
		public bool CopyFileAA(string arg_sSource, CsSnfsClient arg_snfsClient, string arg_sDestination)
		{
			return this.CopyFileAA(arg_sSource, arg_snfsClient, arg_sDestination, 0);
		}

		/// <summary>
		/// Copy a file from a foreign mount to or from the current mount
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_snfsClient"></param>
		/// <param name="arg_sDestination"></param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool CopyFileAA(string arg_sSource, CsSnfsClient arg_snfsClient, string arg_sDestination, UInt32 timeout)
		{
			// The source is resolved under this client's alias. The destination is placed under
			// the other client's Alias, so both mounts must be live for the copy.
			IntPtr pSrc = this.MakePathPtr(arg_sSource);
			IntPtr pDst = Marshal.StringToHGlobalAnsi(arg_snfsClient.Alias + "/" + arg_sDestination);

            Int32 iResult = snfs_copy_timeout(pSrc, pDst, timeout);

			Marshal.FreeHGlobal(pSrc);
			Marshal.FreeHGlobal(pDst);

			return (iResult == 0);
		}

		/// <summary>
		/// Copy a file from this local to a foreign mount
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_sDestination"></param>
		/// <returns></returns>
		public bool CopyFilePA(string arg_sSource, string arg_sDestination)
		{
			return this.CopyFilePA(arg_sSource, arg_sDestination, 0);
		}

		/// <summary>
		/// Copy a file from this local to a foreign mount
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_sDestination"></param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool CopyFilePA(string arg_sSource, string arg_sDestination, UInt32 timeout)
		{
			// The native call copies from arg_sSource as given, with no
			// alias prefix. The destination is arg_sDestination resolved under this mount's alias.
			IntPtr pDst = this.MakePathPtr(arg_sDestination);
			IntPtr pSrc = Marshal.StringToHGlobalAnsi(arg_sSource);

			// pSrc holds the source path and pDst the destination path.
			Int32 iResult = snfs_copy_timeout(pSrc, pDst, timeout);

			Marshal.FreeHGlobal(pDst);
			Marshal.FreeHGlobal(pSrc);

			return (iResult == 0);
		}

		/// <summary>
		/// Copy a file from a foreign mount to this local mount
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_sDestination"></param>
		/// <returns></returns>
		public bool CopyFileAP(string arg_sSource, string arg_sDestination)
		{
			return this.CopyFileAP(arg_sSource, arg_sDestination, 0);
		}

		/// <summary>
		/// Copy a file from a foreign mount to this local mount
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_sDestination"></param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool CopyFileAP(string arg_sSource, string arg_sDestination, UInt32 timeout)
		{
			// The source is resolved under this mount's alias, and the destination path is passed
			// to the library unchanged.
			IntPtr pSrc = this.MakePathPtr(arg_sSource);
			IntPtr pDst = Marshal.StringToHGlobalAnsi(arg_sDestination);

			Int32 iResult = snfs_copy_timeout(pSrc, pDst, timeout);

			Marshal.FreeHGlobal(pSrc);
			Marshal.FreeHGlobal(pDst);

			return (iResult == 0);
		}

		/// <summary>
		/// Copy a file from the local file system to the local file system
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_sDestination"></param>
		/// <returns></returns>
		public bool CopyFilePP(string arg_sSource, string arg_sDestination)
		{
			return this.CopyFilePP(arg_sSource, arg_sDestination, 0);
		}

		/// <summary>
		/// Copy a file from the local file system to the local file system
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_sDestination"></param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool CopyFilePP(string arg_sSource, string arg_sDestination, UInt32 timeout)
		{
			// Neither path gets an alias prefix, so the library receives both exactly as given.
			IntPtr pSrc = Marshal.StringToHGlobalAnsi(arg_sSource);
			IntPtr pDst = Marshal.StringToHGlobalAnsi(arg_sDestination);

			Int32 iResult = snfs_copy_timeout(pSrc, pDst, timeout);

			Marshal.FreeHGlobal(pSrc);
			Marshal.FreeHGlobal(pDst);

			return (iResult == 0);
		}

		#endregion

		#region Rename

		/// <summary>
		/// Rename a file
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_sDestination"></param>
		/// <returns></returns>
		public bool RenameFile(string arg_sSource, string arg_sDestination)
		{
			return this.RenameFile(arg_sSource, arg_sDestination, 0);
		}

		/// <summary>
		/// Rename a file
		/// </summary>
		/// <param name="arg_sSource"></param>
		/// <param name="arg_sDestination"></param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool RenameFile(string arg_sSource, string arg_sDestination, UInt32 timeout)
		{
			IntPtr pSrc = this.MakePathPtr(arg_sSource);
			IntPtr pDst = this.MakePathPtr(arg_sDestination);

            Int32 iResult = snfs_rename_timeout(pSrc, pDst, timeout);

			Marshal.FreeHGlobal(pSrc);
			Marshal.FreeHGlobal(pDst);

			return (iResult == 0);
		}

		#endregion

		#region Read / Write


		/// <summary>
		/// reads an ASCII (text) file (wrapper to snfs_fopen, snfs_fgets and snfs_fclose)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <param name="arg_sFileContent">file content</param>
		/// <returns></returns>
		public bool ReadTextFile(string arg_sRelativeFilePath, out string arg_sFileContent)
		{
			return this.ReadTextFile(arg_sRelativeFilePath, out arg_sFileContent, 0);
		}

		/// <summary>
		/// reads an ASCII (text) file (wrapper to snfs_fopen, snfs_fgets and snfs_fclose)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <param name="arg_sFileContent">file content</param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool ReadTextFile(string arg_sRelativeFilePath, out string arg_sFileContent, UInt32 timeout)
		{
			arg_sFileContent = null;
			IntPtr iPath = this.MakePathPtr(arg_sRelativeFilePath);
			IntPtr iMode = Marshal.StringToHGlobalAnsi("r");
            IntPtr iHandle = snfs_fopen_timeout(iPath, iMode, timeout);
			Marshal.FreeHGlobal(iPath);
			Marshal.FreeHGlobal(iMode);
			if (iHandle == IntPtr.Zero)
				return false;
			StringBuilder sb = new StringBuilder();
			IntPtr iBuffer = Marshal.AllocHGlobal(1024);
			IntPtr iReturn = IntPtr.Zero;
			// snfs_fgets fills the 1024-byte buffer and returns a non-null pointer while data
			// remains. Each returned chunk is appended without any added separator.
			while ((iReturn = snfs_fgets(iBuffer, 1024, iHandle)) != IntPtr.Zero)
			{
				sb.Append(Marshal.PtrToStringAnsi(iReturn));
			}
			// An empty file still returns true with an empty string. Only a failed open returns
			// false, leaving the content null.
			arg_sFileContent = sb.ToString();
			Marshal.FreeHGlobal(iBuffer);
			snfs_fclose(iHandle);
			return true;
		}



		/// <summary>
		/// reads an binary file (wrapper to snfs_fopen, snfs_fread and snfs_fclose)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <param name="arg_bytFileContent">file content</param>
		/// <returns></returns>
		public bool ReadFile(string arg_sRelativeFilePath, out byte[] arg_bytFileContent)
		{
			return this.ReadFile(arg_sRelativeFilePath, out arg_bytFileContent, 0);
		}
		
		/// <summary>
		/// reads an binary file (wrapper to snfs_fopen, snfs_fread and snfs_fclose)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <param name="arg_bytFileContent">file content</param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool ReadFile(string arg_sRelativeFilePath, out byte[] arg_bytFileContent, UInt32 timeout)
		{
			arg_bytFileContent = null;
			Int64 iFileLen;

			// The array is sized from a length measured through a separate open and close. The
			// content is then read by a second open of the same path.
			if (!this.FileLength(arg_sRelativeFilePath, out iFileLen, timeout)) return false;

			IntPtr iPath = this.MakePathPtr(arg_sRelativeFilePath);
			IntPtr iMode = Marshal.StringToHGlobalAnsi("rb");
            IntPtr iHandle = snfs_fopen_timeout(iPath, iMode, timeout);
			Marshal.FreeHGlobal(iPath);
			Marshal.FreeHGlobal(iMode);
			if (iHandle == IntPtr.Zero) return false;

			arg_bytFileContent = new byte[iFileLen];
	
            Int64 iPosSrc = 0;
            UInt32 iReadSnfs = 0;
            
            IntPtr iBuffer = Marshal.AllocHGlobal(1024);

            // Reads up to 1024 bytes per call, 1024 items of one byte. Each chunk is copied to the array
            // at iPosSrc. For example, a 2500-byte file arrives as 1024, 1024 and 452 bytes at
            // offsets 0, 1024 and 2048.
            while ((iReadSnfs = snfs_fread(iBuffer, 1, 1024, iHandle)) > 0)
            {
                if ((iReadSnfs + iPosSrc) >= iFileLen)
                {
                    // When FileLength reported 0 but the read still returned data, the empty array
                    // is replaced with one sized to this chunk.
                    if (arg_bytFileContent.Length <= 0)
                    {
                        // 0 and last
                        arg_bytFileContent = new byte[iReadSnfs];
                        Marshal.Copy(iBuffer, arg_bytFileContent, 0, (Int32)iReadSnfs);
                    }
                    else
                    {
                        // A file that grew since its length was measured extends the array.
                        Array.Resize(ref arg_bytFileContent, (Int32)(iPosSrc + iReadSnfs));
                        Marshal.Copy(iBuffer, arg_bytFileContent, (Int32)iPosSrc, (Int32)iReadSnfs);
                    }
                }
                else
                {
                    Marshal.Copy(iBuffer, arg_bytFileContent, (Int32)iPosSrc, (Int32)iReadSnfs);
                }

                // iPosSrc counts every byte read so far and is the copy offset for the next chunk.
                iPosSrc += iReadSnfs;
            }

            Marshal.FreeHGlobal(iBuffer);
			
            snfs_fclose(iHandle);
			return true;
		}

		/// <summary>
		/// delivers the length of a file
		/// </summary>
		/// <param name="arg_sRelativeFilePath"></param>
		/// <param name="arg_lLength"></param>
		/// <returns></returns>
		public bool FileLength(string arg_sRelativeFilePath, out Int64 arg_lLength)
		{
			return this.FileLength(arg_sRelativeFilePath, out arg_lLength, 0);
		}

		/// <summary>
		/// delivers the length of a file
		/// </summary>
		/// <param name="arg_sRelativeFilePath"></param>
		/// <param name="arg_lLength"></param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool FileLength(string arg_sRelativeFilePath, out Int64 arg_lLength, UInt32 timeout)
		{
			bool bSuccess = false;

			arg_lLength = 0;
			IntPtr iPath = this.MakePathPtr(arg_sRelativeFilePath);
			IntPtr iMode = Marshal.StringToHGlobalAnsi("rb");
            IntPtr iHandle = snfs_fopen_timeout(iPath, iMode, timeout);
			Marshal.FreeHGlobal(iPath);
			Marshal.FreeHGlobal(iMode);

			if (iHandle == IntPtr.Zero)
				return false;

			// Origin 2 is SeekOrigin.End. After seeking 0 bytes from the end, ftello returns the
			// file size. For example, a 5000-byte file gives arg_lLength = 5000.
			if (snfs_fseek(iHandle, 0, (Int32)SeekOrigin.End) == 0)
			{
				// On a failed seek the length stays 0 and the method returns false. The handle is
				// closed on both paths.
				arg_lLength = snfs_ftello(iHandle);
                bSuccess = true;
			}
            else
            {
                bSuccess = false;
            }
			snfs_fclose(iHandle);

			return bSuccess;
		}


		/// <summary>
		/// Writes a (ASCII) string to a file (wrapper to snfs_fopen, snfs_fputs and snfs_fclose)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <param name="arg_sFileContent">file content</param>
		/// <returns></returns>
		public bool WriteTextFile(string arg_sRelativeFilePath, string arg_sFileContent)
		{
			return this.WriteTextFile(arg_sRelativeFilePath, arg_sFileContent, 0);
		}

		/// <summary>
		/// Writes a (ASCII) string to a file (wrapper to snfs_fopen, snfs_fputs and snfs_fclose)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
    	/// <param name="arg_sFileContent">file content</param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool WriteTextFile(string arg_sRelativeFilePath, string arg_sFileContent, UInt32 timeout)
		{
			bool bSuccess = false;
			IntPtr iPath = this.MakePathPtr(arg_sRelativeFilePath);
			IntPtr iMode = Marshal.StringToHGlobalAnsi("w");
            IntPtr iHandle = snfs_fopen_timeout(iPath, iMode, timeout);
			Marshal.FreeHGlobal(iPath);
			Marshal.FreeHGlobal(iMode);

			if (iHandle == IntPtr.Zero)
				return false;

            IntPtr iBuffer = Marshal.StringToHGlobalAnsi(arg_sFileContent);
            // Success here means snfs_fputs returned exactly 0. The content block is freed only
            // after the handle is closed.
            bSuccess = ((snfs_fputs(iBuffer, iHandle) == 0));
			
            snfs_fclose(iHandle);

			Marshal.FreeHGlobal(iBuffer);

			return bSuccess;
		}

		/// <summary>
		/// Writes a binary file (wrapper to snfs_fopen, snfs_fwrite and snfs_fclose)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
    	/// <param name="arg_bytWriteData">file content</param>
		/// <returns></returns>
		public bool WriteFile(string arg_sRelativeFilePath, byte[] arg_bytWriteData)
		{
			return this.WriteFile(arg_sRelativeFilePath, arg_bytWriteData, 0);
		}

		/// <summary>
		/// Writes a binary file (wrapper to snfs_fopen, snfs_fwrite and snfs_fclose)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
    	/// <param name="arg_bytWriteData">file content</param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool WriteFile(string arg_sRelativeFilePath, byte[] arg_bytWriteData, UInt32 timeout)
		{
			bool bSuccess = false;
			IntPtr iPath = this.MakePathPtr(arg_sRelativeFilePath);
			IntPtr iMode = Marshal.StringToHGlobalAnsi("wb");
            IntPtr iHandle = snfs_fopen_timeout(iPath, iMode, timeout);
			Marshal.FreeHGlobal(iPath);
			Marshal.FreeHGlobal(iMode);

			if (iHandle == IntPtr.Zero)
				return false;

            // The unmanaged block is allocated per call with room for the whole array plus one
            // byte, and only arg_bytWriteData.Length bytes are copied into it.
            IntPtr iData = Marshal.AllocHGlobal(arg_bytWriteData.Length + 1);
            Marshal.Copy(arg_bytWriteData, 0, iData, arg_bytWriteData.Length);

            // The whole array is written as one item of Length bytes. Success here means the
            // native call reported a nonzero item count.
            bSuccess = !(snfs_fwrite(iData, (UInt32)arg_bytWriteData.Length, 1, iHandle) == 0);
			
            snfs_fclose(iHandle);

			Marshal.FreeHGlobal(iData);

			return bSuccess;
		}

		/// <summary>
		/// deletes a file (non recursive)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <returns></returns>
		public bool DeleteFile(string arg_sRelativeFilePath)
		{
			return this.DeleteFile(arg_sRelativeFilePath, 0);
		}

		/// <summary>
		/// deletes a file (non recursive)
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool DeleteFile(string arg_sRelativeFilePath, UInt32 timeout)
		{
			bool bSuccess = false;
			IntPtr iPath = this.MakePathPtr(arg_sRelativeFilePath);
            // The path is freed after the native call whatever the result. Only a return of 0
            // counts as success.
            bSuccess = snfs_remove_timeout(iPath, timeout) == 0;
			Marshal.FreeHGlobal(iPath);

			return bSuccess;
		}

		/// <summary>
		/// creates a new file. If the file exists already it will be truncated with length 0
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <returns></returns>
		public bool CreateFile(string arg_sRelativeFilePath)
		{
			return this.CreateFile(arg_sRelativeFilePath, 0);
		}

		/// <summary>
		/// creates a new file. If the file exists already it will be truncated with length 0
		/// </summary>
		/// <param name="arg_sRelativeFilePath">relative file path</param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool CreateFile(string arg_sRelativeFilePath, UInt32 timeout)
		{
			bool bSuccess = false;
			IntPtr iPath = this.MakePathPtr(arg_sRelativeFilePath);
			// Mode "w" creates or truncates the file. Opening and closing at once leaves it empty,
			// and no data is written.
			IntPtr iMode = Marshal.StringToHGlobalAnsi("w");
			IntPtr iHandle = snfs_fopen_timeout(iPath, iMode, timeout);
			Marshal.FreeHGlobal(iPath);
			Marshal.FreeHGlobal(iMode);

			if (iHandle == IntPtr.Zero)
				return false;

			bSuccess = true;

			snfs_fclose(iHandle);

			return bSuccess;
		}

		#endregion

		#region Directory


		/// <summary>
		/// retrieves a list of a directory content : sub directories and files
		/// </summary>
		/// <param name="arg_sRelativeDirectoryPath">directory name</param>
		/// <param name="arg_sDirectories">directories in directory</param>
		/// <param name="arg_sFiles">files in directory</param>
		/// <returns></returns>
		public bool GetDirectoryContent(string arg_sRelativeDirectoryPath, out string[] arg_sDirectories, out string[] arg_sFiles)
		{
			return this.GetDirectoryContent(arg_sRelativeDirectoryPath, out arg_sDirectories, out arg_sFiles, 0);
		}

		/// <summary>
		/// retrieves a list of a directory content : sub directories and files
		/// </summary>
		/// <param name="arg_sRelativeDirectoryPath">directory name</param>
		/// <param name="arg_sDirectories">directories in directory</param>
		/// <param name="arg_sFiles">files in directory</param>
		/// <param name="timeout"> is an optional timeout (in milliseconds); this is the max amount of time to wait for a response to the command before giving up and deferring to the Transport timeout.</param>
		/// <returns></returns>
		public bool GetDirectoryContent(string arg_sRelativeDirectoryPath, out string[] arg_sDirectories, out string[] arg_sFiles, UInt32 timeout)
		{
			arg_sDirectories = null;
			arg_sFiles = null;

			// sPath is the plain string form of the same path, needed later to build each entry's
			// full path for the stat call.
			string sPath = this.MakePath(arg_sRelativeDirectoryPath);
			IntPtr iPath = this.MakePathPtr(arg_sRelativeDirectoryPath);
			IntPtr iDir = snfs_opendir_timeout(iPath, timeout);
			Marshal.FreeHGlobal(iPath);

			if (iDir == IntPtr.Zero)
				return false;

			IntPtr iFile = Marshal.AllocHGlobal(1024);

			str_snfs_stat st = new str_snfs_stat();

			System.Collections.ArrayList alDirs = new System.Collections.ArrayList();
			System.Collections.ArrayList alFiles = new System.Collections.ArrayList();

            IntPtr iResult = IntPtr.Zero;
            // Entries are read until the library returns nonzero or leaves iResult at zero or
            // below. The entry name itself is taken from iFile, a 1024-byte block that the native
            // call fills on each pass.
            while (snfs_readdir(iDir, iFile, ref iResult) == 0 && iResult.ToInt64() > 0)
			{
				string sFile = Marshal.PtrToStringAnsi(iFile);
				string sEntryPath = sPath + "/" + sFile;

				IntPtr iEntryPath = Marshal.StringToHGlobalAnsi(sEntryPath);
                // Each entry is stat'ed by its full alias path. The same st value is reused for
                // every entry. An entry whose stat fails is left out of both lists rather than
                // failing the whole listing.
                if (0 == snfs_stat_timeout(iEntryPath, ref st, timeout))
				{
					// Only st_mode 1 (file) and 2 (directory) are kept. Any other mode value is
					// skipped without notice.
					switch (st.st_mode)
					{
						case 1:
							alFiles.Add(sFile);
							break;
						case 2:
							alDirs.Add(sFile);
							break;
					}
				}
				Marshal.FreeHGlobal(iEntryPath);
			}

			Marshal.FreeHGlobal(iFile);
			// The name buffer and the directory handle are released only after the loop ends.
			snfs_closedir(iDir);

			// On success both arrays are set, empty rather than null when nothing matched.
			arg_sDirectories = new string[alDirs.Count];
			arg_sDirectories = (string[])alDirs.ToArray(typeof(string));
			arg_sFiles = new string[alFiles.Count];
			arg_sFiles = (string[])alFiles.ToArray(typeof(string));

			return true;
		}

		#endregion


		/// <summary>
		/// Retrieves the current error code
		/// </summary>
		/// <returns></returns>
		public int GetError()
		{
			// The bool results of this class carry no error detail. Read this code through
			// GetError or GetErrorString after a method returns false.
			return snfs_errno();
		}

		/// <summary>
		/// Retrieves the current error message
		/// </summary>
		/// <returns></returns>
		public string GetErrorString()
		{
			IntPtr iReturn = snfs_strerror(this.GetError());
			// If the library returns a null pointer, Marshal.PtrToStringAnsi returns null, and so
			// does this method.
			return Marshal.PtrToStringAnsi(iReturn);
		}

		/// <summary>
		/// Builds "&lt;Alias&gt;/&lt;path&gt;" and turns backslashes into forward slashes. For
		/// alias "A", both "sub\\f.txt" and "/sub/f.txt" give "A/sub/f.txt". A leading separator is
		/// kept instead of adding a second one. Null or empty input returns the alias alone.
		/// </summary>
		private string MakePath(string arg_sRelativePath)
		{
			if (String.IsNullOrEmpty(arg_sRelativePath)) return this.Alias;
			string sPath = this.Alias;
			if (!arg_sRelativePath.StartsWith("\\") && !arg_sRelativePath.StartsWith("/")) sPath += "/";
			sPath += arg_sRelativePath.Replace("\\", "/");
			return sPath;
		}

		/// <summary>
		/// The caller owns the returned ANSI block and must release it with Marshal.FreeHGlobal
		/// after the native call.
		/// </summary>
		private IntPtr MakePathPtr(string arg_sRelativePath)
		{
			return Marshal.StringToHGlobalAnsi(this.MakePath(arg_sRelativePath));
		}
	}
}
