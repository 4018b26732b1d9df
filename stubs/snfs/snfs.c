int snfs_placeholder;
