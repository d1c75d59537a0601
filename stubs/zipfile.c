/*
 * A replacement for ZIPFILE.dll, the native library under CZipFile, built for Linux.
 * It hands the zip format to libzip. Only the two functions that CZipFile calls are here.
 */
#include <libgen.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <zip.h>

/* CZipFile hands a buffer of this size for the name of the decompressed file. */
#define FILE_NAME_SIZE 256

/* Makes the archive <output_dir>/<archive_name> holding input_file under its base name; 0 on success. */
int ZIP_Compress(const char *input_file, const char *output_dir, const char *archive_name)
{
	char archive_path[4096];
	char input_copy[4096];
	struct stat input_stat;
	zip_t *archive;
	zip_source_t *source;
	int error;

	if (stat(input_file, &input_stat) != 0 || !S_ISREG(input_stat.st_mode))
		return 1;
	snprintf(archive_path, sizeof(archive_path), "%s/%s", output_dir, archive_name);
	snprintf(input_copy, sizeof(input_copy), "%s", input_file);

	archive = zip_open(archive_path, ZIP_CREATE | ZIP_TRUNCATE, &error);
	if (archive == NULL)
		return 2;
	source = zip_source_file(archive, input_file, 0, 0);
	if (source == NULL) {
		zip_discard(archive);
		return 3;
	}
	if (zip_file_add(archive, basename(input_copy), source, ZIP_FL_OVERWRITE | ZIP_FL_ENC_UTF_8) < 0) {
		zip_source_free(source);
		zip_discard(archive);
		return 4;
	}
	if (zip_close(archive) != 0) {
		zip_discard(archive);
		return 5;
	}
	return 0;
}

/* Extracts the archive's entry into output_dir and writes its name into file_name; 0 on success. */
int ZIP_Decompress(const char *archive_path, const char *output_dir, char *file_name)
{
	char output_path[4096];
	char buffer[8192];
	zip_t *archive;
	zip_file_t *entry;
	const char *entry_name;
	FILE *output;
	zip_int64_t read_count;
	int result = 0;
	int error;

	archive = zip_open(archive_path, ZIP_RDONLY, &error);
	if (archive == NULL)
		return 1;
	entry_name = zip_get_name(archive, 0, 0);
	if (entry_name == NULL || (entry = zip_fopen_index(archive, 0, 0)) == NULL) {
		zip_discard(archive);
		return 2;
	}
	snprintf(output_path, sizeof(output_path), "%s/%s", output_dir, entry_name);
	output = fopen(output_path, "wb");
	if (output == NULL) {
		zip_fclose(entry);
		zip_discard(archive);
		return 3;
	}
	while ((read_count = zip_fread(entry, buffer, sizeof(buffer))) > 0) {
		if (fwrite(buffer, 1, (size_t)read_count, output) != (size_t)read_count) {
			result = 4;
			break;
		}
	}
	if (read_count < 0)
		result = 5;
	if (fclose(output) != 0 && result == 0)
		result = 4;
	snprintf(file_name, FILE_NAME_SIZE, "%s", entry_name);
	zip_fclose(entry);
	zip_discard(archive);
	return result;
}
